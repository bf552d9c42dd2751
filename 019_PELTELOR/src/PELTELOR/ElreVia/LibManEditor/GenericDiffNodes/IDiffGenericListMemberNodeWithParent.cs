/*
 * Generic list member diff node that also exposes its parent list node.
 */
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.LibManEditor.GenericDiffNodes
{
    public interface IDiffGenericListMemberNodeWithParent : IDiffGenericListMemberNode
    {
        IDiffGenericListNode Parent { get; }
    }
}
