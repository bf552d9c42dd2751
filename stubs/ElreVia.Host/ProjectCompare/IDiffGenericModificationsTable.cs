// Stand-in for the IDE's table of the modifications of a generic diff (PELTELOR.ElreVia.ProjectCompare);
// declaration only.
namespace PELTELOR.ElreVia.ProjectCompare
{
    public interface IDiffGenericModificationsTable
    {
    }
}
