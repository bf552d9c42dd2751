// Stand-in for the IDE's project compare item comparer (PELTELOR.ElreVia.ProjectCompare); declaration only.
namespace PELTELOR.ElreVia.ProjectCompare
{
    public interface IDiffComparer { }
}
