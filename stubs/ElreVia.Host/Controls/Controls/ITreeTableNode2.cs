// Stand-in for the IDE's tree-table node, version 2 (PELTELOR.ElreVia.Controls.Controls); declaration only.
namespace PELTELOR.ElreVia.Controls.Controls
{
    public interface ITreeTableNode2 : ITreeTableNode
    {
    }
}
