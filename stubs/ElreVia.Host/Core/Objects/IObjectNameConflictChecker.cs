// Stand-in for the IDE's object capability interface IObjectNameConflictChecker (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IObjectNameConflictChecker
    {
    }
}
