using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
    /// <summary>
    /// A row of the add-library browser: a category, a library or an object found in a library.
    /// </summary>
    internal abstract class AbstractLibraryBrowserTreeTableNode : ITreeTableNode
    {
        private readonly List<AbstractLibraryBrowserTreeTableNode> _children = new List<AbstractLibraryBrowserTreeTableNode>();

        /// <summary>
        /// The library the row stands for or lies in; null for a category.
        /// </summary>
        public abstract string LibraryDisplayName { get; }

        /// <summary>
        /// The object in the library the row stands for; Guid.Empty for a library or category.
        /// </summary>
        public virtual Guid ObjectGuid => Guid.Empty;

        internal void Add(AbstractLibraryBrowserTreeTableNode child)
        {
            child.Parent = this;
            _children.Add(child);
        }

        internal IList<AbstractLibraryBrowserTreeTableNode> Children => _children;

        public bool HasChildren => _children.Count > 0;

        public int ChildCount => _children.Count;

        public ITreeTableNode Parent { get; private set; }

        public ITreeTableNode GetChild(int nIndex) => _children[nIndex];

        public int GetIndex(ITreeTableNode node) => _children.IndexOf(node as AbstractLibraryBrowserTreeTableNode);

        public abstract object GetValue(int nColumnIndex);

        public bool IsEditable(int nColumnIndex) => false;

        public void SetValue(int nColumnIndex, object value)
        {
            throw new InvalidOperationException("The specified cell is not modifiable.");
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            AbstractLibraryBrowserTreeTableNode node = _children[nIndex1];
            _children[nIndex1] = _children[nIndex2];
            _children[nIndex2] = node;
        }
    }
}
