// Stand-in for the IDE's tree-table control (PELTELOR.ElreVia.Controls.Controls): the plain model with
// columns and root nodes, and the base class of the parts' models (which fill its UnderlyingModel).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class TreeTableModel : ITreeTableModel
    {
        private readonly List<string> _columns = new List<string>();
        private readonly List<ITreeTableViewRenderer> _renderers = new List<ITreeTableViewRenderer>();
        private readonly RootNode _sentinel = new RootNode();

        public ITreeTableNode Sentinel => _sentinel;

        public int ColumnCount => _columns.Count;

        public string GetColumnName(int nColumnIndex) => _columns[nColumnIndex];

        public void AddColumn(string stName, HorizontalAlignment alignment, ITreeTableViewRenderer renderer, ITreeTableViewEditor editor, bool bResizable)
        {
            _columns.Add(stName);
            _renderers.Add(renderer);
        }

        public ITreeTableViewRenderer GetColumnRenderer(int nColumnIndex) => _renderers[nColumnIndex];

        public void AddRootNode(ITreeTableNode node)
        {
            _sentinel.Children.Add(node);
            RootNodesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ClearRootNodes()
        {
            _sentinel.Children.Clear();
            RootNodesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveRootNode(ITreeTableNode node)
        {
            _sentinel.Children.Remove(node);
            RootNodesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>A root node was added or removed (the stand-in's views show the rows again).</summary>
        public event EventHandler RootNodesChanged;

        private class RootNode : ITreeTableNode
        {
            public readonly List<ITreeTableNode> Children = new List<ITreeTableNode>();
            public bool HasChildren => Children.Count > 0;
            public int ChildCount => Children.Count;
            public ITreeTableNode Parent => null;
            public ITreeTableNode GetChild(int nIndex) => Children[nIndex];
            public int GetIndex(ITreeTableNode node) => Children.IndexOf(node);
            public object GetValue(int nColumnIndex) => null;
            public bool IsEditable(int nColumnIndex) => false;
            public void SetValue(int nColumnIndex, object value) { }
            public void SwapChildren(int nIndex1, int nIndex2)
            {
                ITreeTableNode node = Children[nIndex1];
                Children[nIndex1] = Children[nIndex2];
                Children[nIndex2] = node;
            }
        }
    }

    public abstract class AbstractTreeTableModel : ITreeTableModel
    {
        protected TreeTableModel UnderlyingModel { get; } = new TreeTableModel();

        protected AbstractTreeTableModel()
        {
            UnderlyingModel.RootNodesChanged += (s, e) => RaiseStructureChanged();
        }

        public ITreeTableNode Sentinel => UnderlyingModel.Sentinel;

        public int ColumnCount => UnderlyingModel.ColumnCount;

        public string GetColumnName(int nColumnIndex) => UnderlyingModel.GetColumnName(nColumnIndex);

        public ITreeTableViewRenderer GetColumnRenderer(int nColumnIndex) => UnderlyingModel.GetColumnRenderer(nColumnIndex);

        /// <summary>Raised by a model whose rows changed; the views show the rows again.</summary>
        public event EventHandler StructureChanged;

        protected void RaiseStructureChanged() => StructureChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>A node's values changed; the views show the rows again.</summary>
        protected void RaiseChanged(TreeTableModelEventArgs e) => RaiseStructureChanged();

        /// <summary>The rows below the event's parent changed; the views show the rows again.</summary>
        public void RaiseStructureChanged(TreeTableModelEventArgs e) => RaiseStructureChanged();

        /// <summary>A node was inserted; the views show the rows again.</summary>
        protected void RaiseInserted(TreeTableModelEventArgs e) => RaiseStructureChanged();
    }
}
