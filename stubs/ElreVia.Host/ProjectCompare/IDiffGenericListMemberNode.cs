// Stand-in for the IDE's project compare node of a list member in the generic diff view (PELTELOR.ElreVia.ProjectCompare); declaration only.
namespace PELTELOR.ElreVia.ProjectCompare
{
    public interface IDiffGenericListMemberNode { }
}
