/*
 * Wraps one device rights object as a read-only row of a tree table. The constructor builds a node
 * for every descendant at once, each child holding a reference back to its parent. The tree view
 * then walks the fixed child array through the ITreeTableNode members, and every edit request is
 * refused.
 */
namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System;
    using System.Drawing;
    using System.Linq;
    using PELTELOR.ElreVia.Controls.Controls;
    using PELTELOR.ElreVia.Core.Online;

    /// <summary>
    /// A row of the device's object tree in the rights editor; its children are the object's children.
    /// </summary>
    internal class ObjectTreeTableNode : ITreeTableNode
    {
        private readonly ObjectTreeTableNode[] _children;

        internal ObjectTreeTableNode(IDeviceRightsObject obj, ObjectTreeTableNode parent)
        {
            this.Object = obj ?? throw new ArgumentNullException("obj");
            this.Parent = parent;
            // Recursion builds the whole subtree here; a null child list counts as no children.
            _children = (obj.ChildObjects ?? new IDeviceRightsObject[0]).Select(child => new ObjectTreeTableNode(child, this)).ToArray();
        }

        internal IDeviceRightsObject Object { get; }

        public ITreeTableNode Parent { get; }

        public bool HasChildren => _children.Length > 0;

        public int ChildCount => _children.Length;

        public ITreeTableNode GetChild(int nIndex) => _children[nIndex];

        /// <summary>
        /// Compares by reference and returns -1 for a node that is not a direct child.
        /// </summary>
        public int GetIndex(ITreeTableNode node) => Array.IndexOf(_children, node);

        /// <summary>
        /// Every column shows the object's name, with no icon.
        /// </summary>
        public object GetValue(int nColumnIndex) => new IconLabelTreeTableViewCellData((Image)null, this.Object.Name);

        public bool IsEditable(int nColumnIndex) => false;

        public void SetValue(int nColumnIndex, object value)
        {
            throw new NotSupportedException();
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            throw new NotSupportedException();
        }
    }
}
