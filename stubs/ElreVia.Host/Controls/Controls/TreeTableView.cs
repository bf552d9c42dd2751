// Stand-in for the IDE's tree-table control (PELTELOR.ElreVia.Controls.Controls), built on a Windows
// Forms TreeView: each model row is a tree node whose text is its cells' texts (columns joined by
// " | ") and whose tool tip is its cells' tool tips; selection (several rows where MultiSelect is
// set: Ctrl and Shift clicks), expansion and editing a cell work through the view nodes. Clicks,
// mouse buttons and double-clicks on the tree are the view's own events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Collections;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class TreeTableView : UserControl
    {
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, ShowNodeToolTips = true };
        private readonly Dictionary<ITreeTableNode, TreeTableViewNode> _viewNodes = new Dictionary<ITreeTableNode, TreeTableViewNode>();
        private readonly List<TreeNode> _selection = new List<TreeNode>();
        private TreeNode _anchor;
        private bool _bSelecting;
        private TreeNode _keyFrom;
        private ITreeTableModel _model;

        public TreeTableView()
        {
            Controls.Add(_tree);
            // Only the user's selection counts: a press on a row's text (after the view's MouseDown, even
            // on the row the tree selected by itself) and a key that moves the tree's selection (Mono
            // moves it before KeyDown, as Unknown); the tree's own (on focus, collapse, removal) does not.
            _tree.PreviewKeyDown += (s, e) => _keyFrom = _tree.SelectedNode;
            _tree.KeyDown += (s, e) =>
            {
                if (_tree.SelectedNode is TreeNode node && node != _keyFrom)
                    SelectByUser(node);
            };
            _tree.AfterSelect += (s, e) =>
            {
                if (!_bSelecting && e.Action == TreeViewAction.ByKeyboard)
                    SelectByUser(e.Node);
            };
            _tree.MouseDown += (s, e) =>
            {
                OnMouseDown(e);
                TreeViewHitTestInfo hit = _tree.HitTest(e.Location);
                if (e.Button == MouseButtons.Left && (hit.Location == TreeViewHitTestLocations.Label || hit.Location == TreeViewHitTestLocations.Image))
                {
                    _bSelecting = true;
                    _tree.SelectedNode = hit.Node;
                    _bSelecting = false;
                    SelectByUser(hit.Node);
                }
            };
            _tree.MouseUp += (s, e) => OnMouseUp(e);
            _tree.Click += (s, e) => OnClick(e);
            _tree.DoubleClick += (s, e) => OnDoubleClick(e);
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
            Reload();
            if (expanded)
                _tree.ExpandAll();
            _tree.EndUpdate();
        }

        public void CollapseAll() => _tree.CollapseAll();

        /// <summary>The columns of the model (their widths are kept, the stand-in draws no real columns).</summary>
        public IList<TreeTableViewColumn> Columns { get; } = new List<TreeTableViewColumn>();

        /// <summary>The stand-in draws no real columns, so the widths are not kept.</summary>
        public void DistributeColumnWidths(params int[] percentages)
        {
        }

        private void OnStructureChanged(object sender, EventArgs e) => Reload();

        /// <summary>Shows the rows again: a row whose model node stays keeps its tree node, and the
        /// selected and expanded rows that are still there stay so.</summary>
        private void Reload()
        {
            List<ITreeTableNode> selected = _selection.Select(n => ((TreeTableViewNode)n.Tag).ModelNode).ToList();
            ITreeTableNode focused = (_tree.SelectedNode?.Tag as TreeTableViewNode)?.ModelNode;
            List<ITreeTableNode> expanded = _viewNodes.Where(p => p.Value.Expanded).Select(p => p.Key).ToList();
            _viewNodes.Clear();
            while (Columns.Count < (_model?.ColumnCount ?? 0))
                Columns.Add(new TreeTableViewColumn());
            _bSelecting = true;
            try
            {
                Fill(_tree.Nodes, _model?.Sentinel);
                foreach (ITreeTableNode node in expanded)
                    GetViewNode(node)?.Expand();
                _selection.Clear();
                _selection.AddRange(selected.Select(GetViewNode).Where(n => n != null).Select(n => n.TreeNode));
                _tree.SelectedNode = GetViewNode(focused)?.TreeNode ?? _selection.LastOrDefault();
            }
            finally
            {
                _bSelecting = false;
            }
            PaintSelection();
        }

        public SelectedTreeTableViewNodeCollection SelectedNodes
        {
            get
            {
                var nodes = new SelectedTreeTableViewNodeCollection();
                nodes.AddRange(_selection.Select(n => (TreeTableViewNode)n.Tag));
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

        public void DeselectAll()
        {
            if (_selection.Count == 0)
                return;
            _selection.Clear();
            _bSelecting = true;
            _tree.SelectedNode = null;
            _bSelecting = false;
            PaintSelection();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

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

        /// <summary>The tree nodes of the children of parent (none for null), keeping the tree node at a
        /// position where it shows the same model node.</summary>
        private void Fill(TreeNodeCollection nodes, ITreeTableNode parent)
        {
            int count = parent?.ChildCount ?? 0;
            for (int i = 0; i < count; i++)
            {
                ITreeTableNode child = parent.GetChild(i);
                TreeNode treeNode = i < nodes.Count && ((TreeTableViewNode)nodes[i].Tag).ModelNode == child ? nodes[i] : null;
                if (treeNode == null)
                {
                    treeNode = new TreeNode();
                    treeNode.Tag = new TreeTableViewNode(this, child, treeNode);
                    nodes.Insert(i, treeNode);
                }
                treeNode.Text = CellText(child);
                treeNode.ToolTipText = ToolTipText(child);
                _viewNodes[child] = (TreeTableViewNode)treeNode.Tag;
                Fill(treeNode.Nodes, child);
            }
            while (nodes.Count > count)
                nodes.RemoveAt(count);
        }

        private string CellText(ITreeTableNode node)
        {
            var cells = new List<string>();
            for (int c = 0; c < Math.Max(1, _model.ColumnCount); c++)
                cells.Add(CellText(node, c));
            return string.Join(" | ", cells);
        }

        private string CellText(ITreeTableNode node, int nColumnIndex)
        {
            object value = node.GetValue(nColumnIndex);
            return (_model as AbstractTreeTableModel)?.GetColumnRenderer(nColumnIndex) is LabelTreeTableViewRenderer renderer ? renderer.GetCellText(value) : Convert.ToString(value);
        }

        /// <summary>The tool tips of the row's cells, one a line.</summary>
        private string ToolTipText(ITreeTableNode node)
        {
            if (!(node is ITreeTableNode2 node2))
                return string.Empty;
            IEnumerable<string> tips = Enumerable.Range(0, Math.Max(1, _model.ColumnCount)).Select(node2.GetToolTipText);
            return string.Join(Environment.NewLine, tips.Where(t => !string.IsNullOrEmpty(t)).Distinct());
        }

        /// <summary>A row the user selected: with MultiSelect, Ctrl adds or removes it and Shift selects
        /// the rows from the last one clicked; else it is the one selected row. SelectionChanged tells of a change.</summary>
        private void SelectByUser(TreeNode node)
        {
            List<TreeNode> previous = _selection.ToList();
            if (MultiSelect && (ModifierKeys & Keys.Control) != 0)
            {
                if (!_selection.Remove(node))
                    _selection.Add(node);
            }
            else if (MultiSelect && (ModifierKeys & Keys.Shift) != 0 && _anchor != null)
            {
                List<TreeNode> rows = VisibleRows();
                int nFrom = Math.Max(0, rows.IndexOf(_anchor)), nTo = rows.IndexOf(node);
                _selection.Clear();
                _selection.AddRange(rows.GetRange(Math.Min(nFrom, nTo), Math.Abs(nTo - nFrom) + 1));
            }
            else
            {
                _selection.Clear();
                _selection.Add(node);
                _anchor = node;
            }
            PaintSelection();
            if (!_selection.SequenceEqual(previous))
                SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Selects or deselects a row from code; with MultiSelect the other rows stay selected.</summary>
        internal void Select(TreeNode node, bool selected)
        {
            bool bUnchanged = selected ? _selection.Contains(node) && (MultiSelect || _selection.Count == 1) : !_selection.Contains(node);
            if (bUnchanged)
                return;
            _bSelecting = true;
            try
            {
                if (selected && !MultiSelect)
                    _selection.Clear();
                _selection.Remove(node);
                if (selected)
                {
                    _selection.Add(node);
                    _anchor = node;
                    _tree.SelectedNode = node;
                }
                else if (_tree.SelectedNode == node)
                    _tree.SelectedNode = _selection.LastOrDefault();
            }
            finally
            {
                _bSelecting = false;
            }
            PaintSelection();
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The selected rows are shown highlighted (the tree shows only its one selected node so).</summary>
        private void PaintSelection()
        {
            foreach (TreeTableViewNode viewNode in _viewNodes.Values)
            {
                bool bSelected = _selection.Contains(viewNode.TreeNode);
                viewNode.TreeNode.BackColor = bSelected ? SystemColors.Highlight : Color.Empty;
                viewNode.TreeNode.ForeColor = bSelected ? SystemColors.HighlightText : Color.Empty;
            }
        }

        internal bool IsSelected(TreeNode node) => _selection.Contains(node);

        /// <summary>Edits the cell in a text box over it: Enter or leaving the box hands the text to the
        /// node's SetValue, Escape drops it.</summary>
        internal void BeginEdit(TreeTableViewNode node, int nColumnIndex)
        {
            if (ReadOnly || !node.ModelNode.IsEditable(nColumnIndex))
                return;
            var box = new CellEditBox { Bounds = node.GetBounds(nColumnIndex, CellBoundsPortion.CellText), Text = CellText(node.ModelNode, nColumnIndex) };
            bool bDone = false;
            void End(bool bCommit)
            {
                if (bDone)
                    return;
                bDone = true;
                if (bCommit)
                    node.ModelNode.SetValue(nColumnIndex, box.Text);
                _tree.Controls.Remove(box);
                box.Dispose();
                if (bCommit)
                    Reload();
            }
            box.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
                    End(e.KeyCode == Keys.Enter);
            };
            box.Leave += (s, e) => End(true);
            _tree.Controls.Add(box);
            box.Focus();
            box.SelectAll();
        }

        /// <summary>The cell editor: Enter and Escape end the edit, not the dialog around it.</summary>
        private class CellEditBox : TextBox
        {
            protected override bool IsInputKey(Keys keyData) => keyData == Keys.Enter || keyData == Keys.Escape || base.IsInputKey(keyData);
        }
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

        internal TreeNode TreeNode => _node;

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

        public void BeginEdit(int nColumnIndex) => _view.BeginEdit(this, nColumnIndex);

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
