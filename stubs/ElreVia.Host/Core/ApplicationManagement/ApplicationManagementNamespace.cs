// Stand-in for the IDE's namespace PELTELOR.ElreVia.Core.ApplicationManagement: 013 imports it
// and uses none of its types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.Core.ApplicationManagement
{
    internal static class ApplicationManagementNamespace { }
}
