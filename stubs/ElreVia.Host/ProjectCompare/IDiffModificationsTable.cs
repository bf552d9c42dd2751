// Stand-in for the IDE's generic diff view (PELTELOR.ElreVia.ProjectCompare): the modifications the
// user accepts in a diff view; the stand-in view accepts none.
namespace PELTELOR.ElreVia.ProjectCompare
{
    public interface IDiffModificationsTable
    {
    }
}
