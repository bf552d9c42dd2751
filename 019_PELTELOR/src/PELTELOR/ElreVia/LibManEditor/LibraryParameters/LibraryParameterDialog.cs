/*
 * Lays out the library parameter dialog and passes its events on to a LibraryParameterController,
 * which in turn drives the dialog through the model-listener methods. The controller is created
 * with the dialog itself and initialized in the constructor, so the tree model, button states and
 * documentation are in place before the dialog is shown. Selecting a single constant fills the
 * value box, and Set writes that text into the constant and refreshes the tree. OK closes the
 * dialog only when every value parses and the changes have been applied.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.LibManEditor.LibManCtrl;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters
{
    /// <summary>
    /// The parameters of the libraries of the library manager; the value of the selected constant
    /// is edited below the table, beside it the documentation of its list. OK stores the values.
    /// </summary>
    internal class LibraryParameterDialog : Form, ILibraryParameterModelListener
    {
        /// <summary>
        /// Key under which the state of the import file dialog is restored before it opens and
        /// stored after it closes.
        /// </summary>
        private static readonly Guid FILE_DIALOG_KEY = new Guid("{9C0E2B7D-5A43-4F18-B6D1-3E7A0C94F2B5}");

        private readonly TreeTableView _tree = new TreeTableView { Dock = DockStyle.Fill };
        private readonly TextBox _documentation = new TextBox { Dock = DockStyle.Right, Width = 260, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
        private readonly TextBox _valueBox = new TextBox { Width = 320 };
        private readonly Button _setButton = new Button { Text = Strings.SetValue, AutoSize = true };
        private readonly Button _resetButton = new Button { Text = Strings.Reset, AutoSize = true };
        private readonly Button _exportButton = new Button { Text = Strings.Export, AutoSize = true };
        private readonly Button _importButton = new Button { Text = Strings.Import, AutoSize = true };
        private readonly Button _okButton = new Button { Text = Strings.OK, AutoSize = true };
        private readonly LibraryParameterController _controller;
        private LibraryParameterTreeTableModel _model;

        internal LibraryParameterDialog(IProgressCallback progressCallback, LibManControl lmc, ILibManObject9 libManObject)
        {
            Text = Strings.ParametersDialogCaption;
            Size = new Size(820, 460);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, AutoSize = true };
            var editRow = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            editRow.Controls.AddRange(new Control[] { new Label { Text = Strings.ColumnValue, AutoSize = true, Anchor = AnchorStyles.Left }, _valueBox, _setButton });
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            // With right-to-left flow, Cancel is rightmost, followed leftwards by OK, Import,
            // Export and Reset.
            buttons.Controls.AddRange(new Control[] { cancel, _okButton, _importButton, _exportButton, _resetButton });
            // Controls are docked in reverse order of adding: the button row goes to the bottom
            // first, the edit row above it, the documentation to the right, and the tree fills
            // what is left.
            Controls.Add(_tree);
            Controls.Add(_documentation);
            Controls.Add(editRow);
            Controls.Add(buttons);
            AcceptButton = _okButton;
            CancelButton = cancel;

            _controller = new LibraryParameterController(this);
            // Initialize calls back SetTableModel and SetEnabled, so _model is set and the buttons
            // enabled or disabled from here on. Without parameters, Export, Import and OK stay
            // disabled.
            _controller.Initialize(progressCallback, lmc, libManObject);
            if (!_controller.LibraryParametersExist)
                _documentation.Text = Strings.NoLibraryParameters;
            _tree.SelectionChanged += (s, e) => OnSelectionChanged();
            _setButton.Click += (s, e) => SetSelectedValue();
            _resetButton.Click += (s, e) => _controller.Reset();
            _exportButton.Click += (s, e) => _controller.Export();
            _importButton.Click += (s, e) => Import();
            _okButton.Click += (s, e) =>
            {
                // CanCloseDialog selects and reports the first invalid value. Only if there is
                // none are the changes applied and the dialog closed.
                if (_controller.CanCloseDialog() && _controller.ApplyChanges())
                    DialogResult = DialogResult.OK;
            };
            // Brings the value box and the controller in line with the empty starting selection.
            OnSelectionChanged();
        }

        /// <summary>
        /// Null unless exactly one node is selected, so a multiple selection disables editing and
        /// Reset.
        /// </summary>
        private AbstractTreeTableNode SelectedNode => _tree.SelectedNodes.Count == 1 ? _tree.GetModelNode(_tree.SelectedNodes[0]) as AbstractTreeTableNode : null;

        private void OnSelectionChanged()
        {
            AbstractTreeTableNode node = SelectedNode;
            _controller.NodeSelected(node);
            // Only a node that is editable in the value column, as a constant is, fills and
            // enables the value box; any other selection clears and disables it.
            bool bEditable = node != null && node.IsEditable(LibraryParameterTreeTableModel.COLIDX_VALUE);
            _valueBox.Text = bEditable ? (string)node.GetValue(LibraryParameterTreeTableModel.COLIDX_VALUE) : string.Empty;
            _valueBox.Enabled = _setButton.Enabled = bEditable;
        }

        private void SetSelectedValue()
        {
            AbstractTreeTableNode node = SelectedNode;
            if (node == null || !node.IsEditable(LibraryParameterTreeTableModel.COLIDX_VALUE))
                return;
            // The node trims the text and takes an empty one as its default value; Changed then
            // redraws the tree.
            node.SetValue(LibraryParameterTreeTableModel.COLIDX_VALUE, _valueBox.Text);
            _model.Changed();
        }

        private void Import()
        {
            using (var dialog = new OpenFileDialog { Multiselect = true, Filter = Strings.ParameterFileFilter })
            {
                dialog.RestoreState(FILE_DIALOG_KEY);
                // Several files can be chosen; an empty result imports nothing.
                string[] filenames = dialog.ShowFileDialog(this);
                dialog.StoreState(FILE_DIALOG_KEY);
                if (filenames.Length > 0)
                    _controller.Import(filenames);
            }
        }

        public void SetTableModel(LibraryParameterTreeTableModel tableModel)
        {
            _model = tableModel;
            _tree.Model = tableModel;
        }

        public void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
        {
            switch (eEditorPosition)
            {
                case EEditorPosition.Export:
                    _exportButton.Enabled = bEnable;
                    break;
                case EEditorPosition.Import:
                    _importButton.Enabled = bEnable;
                    break;
                case EEditorPosition.Reset:
                    _resetButton.Enabled = bEnable;
                    break;
                case EEditorPosition.Ok:
                    _okButton.Enabled = bEnable;
                    break;
            }
        }

        /// <summary>
        /// The list with its constants: type, default value and comment.
        /// </summary>
        public void ShowDocumentation(SignatureOrPropertyInfo signatureInfo, bool bVerifiedLib, Guid gdApplication)
        {
            var sb = new StringBuilder();
            // The heading is the list name, marked as signed when its library is verified.
            sb.AppendLine(signatureInfo.Signature.OrgName + (bVerifiedLib ? " (" + Strings.SignedLibrary + ")" : string.Empty));
            // One line per constant, e.g. "MaxCount : INT := 10  // upper bound"; the default and
            // the comment are left out when they are absent.
            foreach (IVariable constant in signatureInfo.Signature.All.Where(v => v.GetFlag(VarFlag.ConstVar)))
                sb.AppendLine(constant.OrgName + " : " + constant.Type + (constant.Initial != null ? " := " + constant.Initial : string.Empty)
                    + (string.IsNullOrEmpty(constant.Comment) ? string.Empty : "  // " + constant.Comment));
            _documentation.Text = sb.ToString();
        }

        public bool DisplayExportSelectionDialog(Form dialog)
        {
            return dialog.ShowDialog(this) == DialogResult.OK;
        }

        public bool DisplayFolderBrowserDialog(out string stSelectedFolder)
        {
            using (var dialog = new FolderBrowserDialog { ShowNewFolderButton = true })
            {
                bool bOk = dialog.ShowDialog(this) == DialogResult.OK;
                // Null when the browser is cancelled; the controller then exports nothing.
                stSelectedFolder = bOk ? dialog.SelectedPath : null;
                return bOk;
            }
        }

        public void DisplayImportSummaryDialog(Form dialog)
        {
            dialog.ShowDialog(this);
        }

        public void SetFrameCursor(Cursor cursor)
        {
            Cursor = cursor;
        }

        public void SelectNode(ITreeTableNode node)
        {
            TreeTableViewNode viewNode = _tree.GetViewNode(node);
            // A node without a view node is not selected.
            if (viewNode != null)
            {
                viewNode.EnsureVisible();
                viewNode.Selected = true;
            }
        }
    }
}
