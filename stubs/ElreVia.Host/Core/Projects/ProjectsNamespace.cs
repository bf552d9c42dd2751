// Stand-in for the IDE's namespace PELTELOR.ElreVia.Core.Projects: 003 imports it and uses none of its
// types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.Core.Projects
{
    internal static class ProjectsNamespace { }
}
