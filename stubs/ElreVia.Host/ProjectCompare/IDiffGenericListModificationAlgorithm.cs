// Stand-in for the IDE's algorithm that finds the modifications between two lists
// (PELTELOR.ElreVia.ProjectCompare); declaration only.
namespace PELTELOR.ElreVia.ProjectCompare
{
    public interface IDiffGenericListModificationAlgorithm
    {
    }
}
