// Stand-in for the IDE's namespace PELTELOR.ElreVia.Core.Session: 003 imports it and uses none of its
// types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.Core.Session
{
    internal static class SessionNamespace { }
}
