/*
 * Windows Forms view of the export controller, which it builds with itself as the model listener.
 * The controller is initialized in the constructor and sets the tree model and the OK enabling
 * here. Check/Uncheck toggles the single selected row. After OK, the caller reads CheckedLists,
 * which the controller takes from its model.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters.Export
{
    /// <summary>
    /// Chooses the libraries and parameter lists to export.
    /// </summary>
    internal class LibraryParameterExportDialog : Form, ILibraryParameterExportModelListener
    {
        private readonly TreeTableView _tree = new TreeTableView { Dock = DockStyle.Fill };
        private readonly Button _okButton = new Button { Text = Strings.OK, DialogResult = DialogResult.OK, AutoSize = true };
        private readonly LibraryParameterExportController _controller;

        internal LibraryParameterExportDialog(IEnumerable<AbstractTreeTableNode> rootNodes)
        {
            Text = Strings.ExportParametersCaption;
            Size = new Size(460, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            var toggle = new Button { Text = Strings.CheckUncheck, AutoSize = true };
            var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, AutoSize = true };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            // With right-to-left flow, Cancel sits at the right, then OK, then Check/Uncheck.
            buttons.Controls.AddRange(new Control[] { cancel, _okButton, toggle });
            Controls.Add(_tree);
            Controls.Add(buttons);
            AcceptButton = _okButton;
            CancelButton = cancel;
            _controller = new LibraryParameterExportController(this);
            _controller.Initialize(rootNodes);
            toggle.Click += (s, e) =>
            {
                // Only a selection of exactly one export row is toggled; any other selection is
                // ignored.
                if (_tree.SelectedNodes.Count == 1 && _tree.GetModelNode(_tree.SelectedNodes[0]) is LibraryParameterExportTreeTableModel.ExportNode node)
                    _controller.ToggleChecked(node);
            };
        }

        /// <summary>
        /// The parameter lists checked.
        /// </summary>
        internal IEnumerable<LibraryParameterTreeTableModel.ListNode> CheckedLists => _controller.CheckedLists;

        public void SetTableModel(LibraryParameterExportTreeTableModel tableModel)
        {
            _tree.Model = tableModel;
            // All rows are expanded, so the lists below each library are visible at once.
            _tree.ExpandAll();
        }

        public void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
        {
            // The controller disables OK while no list is checked.
            if (eEditorPosition == EEditorPosition.Ok)
                _okButton.Enabled = bEnable;
        }
    }
}
