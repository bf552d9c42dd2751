using System.Collections.Generic;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters
{
    /// <summary>
    /// A row of the tree tables of the library manager's dialogs: its parent, its children and the
    /// values of its cells.
    /// </summary>
    internal abstract class AbstractTreeTableNode : ITreeTableNode
    {
        private readonly List<AbstractTreeTableNode> _children = new List<AbstractTreeTableNode>();

        /// <summary>
        /// The node becomes the last child of the parent (null: a top-level node).
        /// </summary>
        protected AbstractTreeTableNode(AbstractTreeTableNode parent)
        {
            ParentNode = parent;
            parent?._children.Add(this);
        }

        internal AbstractTreeTableNode ParentNode { get; }

        internal IList<AbstractTreeTableNode> Children => _children;

        public bool HasChildren => _children.Count > 0;

        public int ChildCount => _children.Count;

        public ITreeTableNode Parent => ParentNode;

        public ITreeTableNode GetChild(int nIndex) => _children[nIndex];

        public int GetIndex(ITreeTableNode node) => _children.IndexOf(node as AbstractTreeTableNode);

        public abstract object GetValue(int nColumnIndex);

        public virtual bool IsEditable(int nColumnIndex) => false;

        public virtual void SetValue(int nColumnIndex, object value)
        {
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            AbstractTreeTableNode node = _children[nIndex1];
            _children[nIndex1] = _children[nIndex2];
            _children[nIndex2] = node;
        }
    }
}
