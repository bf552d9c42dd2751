// Stand-in for the IDE's project compare list node of the generic diff view (PELTELOR.ElreVia.ProjectCompare); declaration only.
namespace PELTELOR.ElreVia.ProjectCompare
{
    public interface IDiffGenericListNode { }
}
