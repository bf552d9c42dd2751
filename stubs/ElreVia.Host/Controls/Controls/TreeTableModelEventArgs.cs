// Stand-in for the IDE's event data of a change of a tree-table model (PELTELOR.ElreVia.Controls.Controls):
// the parent, the index and the node that changed.
using System;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class TreeTableModelEventArgs : EventArgs
    {
        public TreeTableModelEventArgs(ITreeTableNode parentNode, int nIndex, ITreeTableNode node)
        {
            ParentNode = parentNode;
            Index = nIndex;
            Node = node;
        }

        public ITreeTableNode ParentNode { get; }
        public int Index { get; }
        public ITreeTableNode Node { get; }
    }
}
