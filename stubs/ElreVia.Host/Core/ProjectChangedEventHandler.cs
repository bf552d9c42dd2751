// Stand-in for the IDE's handler of changes of a project (PELTELOR.ElreVia.Core), e.g. its selection.
namespace PELTELOR.ElreVia.Core
{
    public delegate void ProjectChangedEventHandler(IProject project);
}
