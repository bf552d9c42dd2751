// Stand-in for the IDE's tree-table control (PELTELOR.ElreVia.Controls.Controls), built on a Windows
// Forms TreeView: each model row is a tree node whose text is its cells' texts (columns joined by
// " | "); selection and expansion work through the view nodes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Collections;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class TreeTableView : UserControl
    {
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly Dictionary<ITreeTableNode, TreeTableViewNode> _viewNodes = new Dictionary<ITreeTableNode, TreeTableViewNode>();
        private ITreeTableModel _model;

        public TreeTableView()
        {
            Controls.Add(_tree);
            _tree.AfterSelect += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SelectionChanged;

        public ITreeTableModel Model
        {
            get => _model;
            set
            {
                if (_model is AbstractTreeTableModel previous)
                    previous.StructureChanged -= OnStructureChanged;
                _model = value;
                if (_model is AbstractTreeTableModel current)
                    current.StructureChanged += OnStructureChanged;
                Reload();
            }
        }

        /// <summary>The top-level rows.</summary>
        public IList<TreeTableViewNode> Nodes
        {
            get
            {
                var nodes = new List<TreeTableViewNode>();
                foreach (TreeNode node in _tree.Nodes)
                    nodes.Add((TreeTableViewNode)node.Tag);
                return nodes;
            }
        }

        public TreeTableViewNode GetNodeAt(int x, int y) => _tree.GetNodeAt(x, y)?.Tag as TreeTableViewNode;

        public void BeginUpdate() => _tree.BeginUpdate();

        /// <summary>Ends an update: the rows are shown again from the model, expanded and selected as before.</summary>
        public void EndUpdate()
        {
            bool expanded = _tree.Nodes.Count > 0 && _tree.Nodes[0].IsExpanded;
            ITreeTableNode selected = (_tree.SelectedNode?.Tag as TreeTableViewNode)?.ModelNode;
            Reload();
            if (expanded)
                _tree.ExpandAll();
            if (selected != null && _viewNodes.TryGetValue(selected, out TreeTableViewNode node))
                node.Selected = true;
            _tree.EndUpdate();
        }

        public void CollapseAll() => _tree.CollapseAll();

        /// <summary>The columns of the model (their widths are kept, the stand-in draws no real columns).</summary>
        public IList<TreeTableViewColumn> Columns { get; } = new List<TreeTableViewColumn>();

        /// <summary>The stand-in draws no real columns, so the widths are not kept.</summary>
        public void DistributeColumnWidths(params int[] percentages)
        {
        }

        /// <summary>Shows the rows again, keeping the selected and the expanded rows that are still there.</summary>
        private void OnStructureChanged(object sender, EventArgs e)
        {
            ITreeTableNode selected = (_tree.SelectedNode?.Tag as TreeTableViewNode)?.ModelNode;
            var expanded = new HashSet<ITreeTableNode>();
            foreach (KeyValuePair<ITreeTableNode, TreeTableViewNode> pair in _viewNodes)
                if (pair.Value.Expanded)
                    expanded.Add(pair.Key);
            Reload();
            foreach (KeyValuePair<ITreeTableNode, TreeTableViewNode> pair in _viewNodes)
                if (expanded.Contains(pair.Key))
                    pair.Value.Expand();
            if (selected != null && _viewNodes.TryGetValue(selected, out TreeTableViewNode node))
                node.Selected = true;
        }

        private void Reload()
        {
            _viewNodes.Clear();
            _tree.Nodes.Clear();
            while (Columns.Count < (_model?.ColumnCount ?? 0))
                Columns.Add(new TreeTableViewColumn());
            if (_model != null)
                Fill(_tree.Nodes, _model.Sentinel);
        }

        public SelectedTreeTableViewNodeCollection SelectedNodes
        {
            get
            {
                var nodes = new SelectedTreeTableViewNodeCollection();
                if (_tree.SelectedNode?.Tag is TreeTableViewNode node)
                    nodes.Add(node);
                return nodes;
            }
        }

        public TreeTableViewNode GetViewNode(ITreeTableNode modelNode) => modelNode != null && _viewNodes.TryGetValue(modelNode, out TreeTableViewNode node) ? node : null;

        public ITreeTableNode GetModelNode(TreeTableViewNode viewNode) => viewNode?.ModelNode;

        public void ExpandAll() => _tree.ExpandAll();

        /// <summary>The rows shown (top-level rows and the children of expanded rows).</summary>
        public int VisibleRowCount => VisibleRows().Count;

        /// <summary>The row shown at that position, or null.</summary>
        public TreeTableViewNode GetNodeAtRow(int nRow)
        {
            List<TreeNode> rows = VisibleRows();
            return nRow >= 0 && nRow < rows.Count ? (TreeTableViewNode)rows[nRow].Tag : null;
        }

        /// <summary>The focused row (the stand-in's focused row is the selected one).</summary>
        public TreeTableViewNode FocusedNode => _tree.SelectedNode?.Tag as TreeTableViewNode;

        private List<TreeNode> VisibleRows()
        {
            var rows = new List<TreeNode>();
            AddVisible(_tree.Nodes, rows);
            return rows;
        }

        private static void AddVisible(TreeNodeCollection nodes, List<TreeNode> rows)
        {
            foreach (TreeNode node in nodes)
            {
                rows.Add(node);
                if (node.IsExpanded)
                    AddVisible(node.Nodes, rows);
            }
        }

        public void DeselectAll() => _tree.SelectedNode = null;

        public bool AllowColumnReorder { get; set; }
        public bool AutoRestoreSelection { get; set; }
        public new BorderStyle BorderStyle { get => _tree.BorderStyle; set => _tree.BorderStyle = value; }
        public bool DoNotShrinkColumnsAutomatically { get; set; }
        public bool ForceFocusOnClick { get; set; }
        public bool GridLines { get; set; }
        public ColumnHeaderStyle HeaderStyle { get; set; }
        public bool HideSelection { get => _tree.HideSelection; set => _tree.HideSelection = value; }
        public bool ImmediateEdit { get; set; }
        public int Indent { get => _tree.Indent; set => _tree.Indent = value; }
        public bool KeepColumnWidthsAdjusted { get; set; }
        public bool MultiSelect { get; set; }
        public bool NoSearchStrings { get; set; }
        public bool OnlyWhenFocused { get; set; }
        public bool OpenEditOnDblClk { get; set; }
        public bool ReadOnly { get; set; }
        public bool Scrollable { get => _tree.Scrollable; set => _tree.Scrollable = value; }
        public bool ShowLines { get => _tree.ShowLines; set => _tree.ShowLines = value; }
        public bool ShowPlusMinus { get => _tree.ShowPlusMinus; set => _tree.ShowPlusMinus = value; }
        public bool ShowRootLines { get => _tree.ShowRootLines; set => _tree.ShowRootLines = value; }
        public bool ToggleOnDblClk { get; set; }

        private void Fill(TreeNodeCollection nodes, ITreeTableNode parent)
        {
            for (int i = 0; i < parent.ChildCount; i++)
            {
                ITreeTableNode child = parent.GetChild(i);
                var treeNode = new TreeNode(CellText(child));
                var viewNode = new TreeTableViewNode(this, child, treeNode);
                treeNode.Tag = viewNode;
                _viewNodes[child] = viewNode;
                nodes.Add(treeNode);
                Fill(treeNode.Nodes, child);
            }
        }

        private string CellText(ITreeTableNode node)
        {
            int columns = Math.Max(1, _model.ColumnCount);
            var cells = new List<string>();
            for (int c = 0; c < columns; c++)
            {
                object value = node.GetValue(c);
                cells.Add((_model as AbstractTreeTableModel)?.GetColumnRenderer(c) is LabelTreeTableViewRenderer renderer ? renderer.GetCellText(value) : Convert.ToString(value));
            }
            return string.Join(" | ", cells);
        }

        internal void Select(TreeNode node, bool selected)
        {
            if (selected)
                _tree.SelectedNode = node;
            else if (_tree.SelectedNode == node)
                _tree.SelectedNode = null;
        }

        internal bool IsSelected(TreeNode node) => _tree.SelectedNode == node;
    }

    public class TreeTableViewNode
    {
        private readonly TreeTableView _view;
        private readonly TreeNode _node;

        internal TreeTableViewNode(TreeTableView view, ITreeTableNode modelNode, TreeNode node)
        {
            _view = view;
            ModelNode = modelNode;
            _node = node;
        }

        internal ITreeTableNode ModelNode { get; }

        public bool Selected
        {
            get => _view.IsSelected(_node);
            set => _view.Select(_node, value);
        }

        public bool Expanded => _node.IsExpanded;

        public void Expand() => _node.Expand();

        public void EnsureVisible() => _node.EnsureVisible();

        /// <summary>Gives the view the focus (the stand-in has one focused row: the selected one).</summary>
        public void Focus() => _view.Focus();

        public void Collapse() => _node.Collapse();

        /// <summary>Focuses the row at the column (the stand-in selects it).</summary>
        public void Focus(int nColumnIndex) => Selected = true;

        /// <summary>The position among its siblings.</summary>
        public int Index => _node.Index;

        /// <summary>The parent row, or null for a top-level row.</summary>
        public TreeTableViewNode Parent => _node.Parent?.Tag as TreeTableViewNode;

        /// <summary>The stand-in has no cell editors: editing a cell in place does nothing.</summary>
        public void BeginEdit(int nColumnIndex)
        {
        }

        public TreeTableView View => _view;

        /// <summary>The cell values of the row, one per model column.</summary>
        public object[] CellValues
        {
            get
            {
                int columns = Math.Max(1, _view.Model?.ColumnCount ?? 1);
                var values = new object[columns];
                for (int c = 0; c < columns; c++)
                    values[c] = ModelNode.GetValue(c);
                return values;
            }
        }

        /// <summary>The row's bounds split evenly over the columns (the stand-in draws no real columns).</summary>
        public Rectangle GetBounds(int nColumnIndex, CellBoundsPortion portion)
        {
            Rectangle row = _node.Bounds;
            int columns = Math.Max(1, _view.Model?.ColumnCount ?? 1);
            int width = Math.Max(1, (_view.ClientSize.Width - row.X) / columns);
            return new Rectangle(row.X + nColumnIndex * width, row.Y, width, row.Height);
        }
    }

    public class TreeTableViewColumn
    {
        public int Width { get; set; } = 100;
    }
}
