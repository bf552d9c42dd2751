/*
 * Shows a library manager's placeholders in a five-column tree table and lets the user edit the
 * redirection of one selected row. The table model and the enabled state of the Update button
 * arrive through the IPlaceholderModelListener callbacks of a PlaceholderController, which also
 * performs Update and OK. Selecting a row fills the combo box with the installed versions of that
 * row's library; Set writes the box text into the row and redraws the table. A second dialog edits
 * too-old resolutions; when it returns OK, the library manager object is read again and the
 * controller is initialised anew, so edits made here are lost.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.LibManEditor.Placeholder.RequiredLibraries;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog
{
    /// <summary>
    /// The placeholders of the library manager with their resolutions; the redirection of the
    /// selected one is edited below the table. OK hands the changes on as one undoable step.
    /// </summary>
    internal class PlaceholderDialog : Form, IPlaceholderModelListener
    {
        /// <summary>
        /// Fills whatever space the two bottom panels leave, because it is added first and so
        /// docked last.
        /// </summary>
        private readonly TreeTableView _tree = new TreeTableView { Dock = DockStyle.Fill };
        private readonly ComboBox _redirectionBox = new ComboBox { Width = 320 };
        private readonly Button _setButton = new Button { Text = Strings.SetValue, AutoSize = true };
        private readonly Button _updateButton = new Button { Text = Strings.UpdatePlaceholders, AutoSize = true };
        private readonly Button _tooOldButton = new Button { Text = Strings.TooOldResolutions, AutoSize = true };
        private readonly Button _okButton = new Button { Text = Strings.OK, AutoSize = true };
        /// <summary>
        /// Its DialogResult closes the modal dialog by itself, while OK has none, so whether OK
        /// closes depends on what Apply receives from the controller.
        /// </summary>
        private readonly Button _cancelButton = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, AutoSize = true };
        private readonly PlaceholderController _controller;
        private readonly TooOldPlaceholderResolutionsDialog _tooOldDialog;
        private readonly IPlaceholderDialogConsumer _consumer;
        private readonly int _nProjectHandle;
        private readonly Guid _libManObjectGuid;
        private PlaceholderModel2 _model;

        internal PlaceholderDialog(ILibManObject5 lmo, IPlaceholderDialogConsumer consumer)
        {
            Text = Strings.PlaceholdersDialogCaption;
            Size = new Size(760, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            var editRow = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            editRow.Controls.AddRange(new Control[] { new Label { Text = Strings.DiffRedirection, AutoSize = true, Anchor = AnchorStyles.Left }, _redirectionBox, _setButton });
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            // With right-to-left flow, the first control added sits at the far right, so Cancel is
            // rightmost and Update is leftmost.
            buttons.Controls.AddRange(new Control[] { _cancelButton, _okButton, _tooOldButton, _updateButton });
            // Docking follows reverse add order: buttons, added last, take the very bottom,
            // editRow sits above them, and the tree fills the rest.
            Controls.Add(_tree);
            Controls.Add(editRow);
            Controls.Add(buttons);
            AcceptButton = _okButton;
            CancelButton = _cancelButton;

            _consumer = consumer;
            // The handle and GUID are kept so ShowTooOldResolutions can fetch the library manager
            // object again after the other dialog has changed it.
            _nProjectHandle = lmo.MetaObject.ProjectHandle;
            _libManObjectGuid = lmo.MetaObject.ObjectGuid;
            _controller = new PlaceholderController(this);
            _controller.Initialize(lmo, consumer);
            _tooOldDialog = new TooOldPlaceholderResolutionsDialog(_nProjectHandle, _libManObjectGuid, consumer);
            // The button is usable only while Reload reports true, and it is refreshed the same
            // way after the too-old dialog closes.
            _tooOldButton.Enabled = _tooOldDialog.Reload();

            _tree.SelectionChanged += (s, e) => ShowSelected();
            _setButton.Click += (s, e) => SetRedirection();
            _updateButton.Click += (s, e) => _controller.UpdateUnresolvedUnboundPlaceholder();
            _tooOldButton.Click += (s, e) => ShowTooOldResolutions();
            _okButton.Click += (s, e) => Apply();
            // Brings the combo box and Set button into line with the selection before any
            // SelectionChanged event has fired.
            ShowSelected();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _tooOldDialog.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Null unless exactly one row is selected and its model node is a PlaceholderNode, so a
        /// multiple selection disables editing.
        /// </summary>
        private PlaceholderModel2.PlaceholderNode SelectedNode => _tree.SelectedNodes.Count == 1 ? _tree.GetModelNode(_tree.SelectedNodes[0]) as PlaceholderModel2.PlaceholderNode : null;

        /// <summary>
        /// The redirection of the selected placeholder, offered with the installed versions of its library.
        /// </summary>
        private void ShowSelected()
        {
            PlaceholderModel2.PlaceholderNode node = SelectedNode;
            _redirectionBox.Items.Clear();
            // Uses the current resolution, falling back to the default one when there is none; if
            // parsing fails the list stays empty, yet the box remains editable for a selected row.
            if (node != null && Common.ParseDisplayName(node.Resolution ?? node.DefaultResolution, out string stName, out _, out string stCompany))
            {
                // Keeps libraries whose title (trimmed) and company match case-insensitively,
                // ordered by version descending, so the newest version is offered first.
                _redirectionBox.Items.AddRange(APEnvironment.ManagedLibraryMgr.GetAllLibraries(false)
                    .Where(l => string.Equals(l.Title, stName.Trim(), StringComparison.OrdinalIgnoreCase) && string.Equals(l.Company, stCompany, StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(l => l.Version).Select(l => (object)l.DisplayName).ToArray());
            }
            // Shows the edited redirection rather than the stored one; an empty box means no
            // redirection.
            _redirectionBox.Text = node?.NewRedirection ?? string.Empty;
            _redirectionBox.Enabled = _setButton.Enabled = node != null;
        }

        private void SetRedirection()
        {
            PlaceholderModel2.PlaceholderNode node = SelectedNode;
            if (node == null)
                return;
            // SetValue trims the text and turns a blank box into null, so clearing the box and
            // pressing Set removes the redirection.
            node.SetValue(PlaceholderModel2.COLIDX_REDIRECTION, _redirectionBox.Text);
            // Requires SetTableModel to have been called first, because _model is assigned only
            // there.
            _model.Changed();
        }

        /// <summary>
        /// The too-old resolutions changed by their dialog are shown anew (the edits here are dropped).
        /// </summary>
        private void ShowTooOldResolutions()
        {
            // Reloading before showing makes the dialog reflect the current state of the library
            // manager.
            _tooOldDialog.Reload();
            if (_tooOldDialog.ShowDialog(this) != DialogResult.OK)
                return;
            // The controller is given a freshly read object so the table shows the changed
            // resolutions; any unapplied edits in this dialog are dropped.
            _controller.Initialize((ILibManObject5)APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, _libManObjectGuid).Object, _consumer);
            _tooOldButton.Enabled = _tooOldDialog.Reload();
        }

        private void Apply()
        {
            // DialogResult.None from the controller leaves the dialog open; any other value is
            // assigned to the form, which closes the modal dialog.
            _controller.ApplyChanges(out DialogResult dialogResult);
            if (dialogResult != DialogResult.None)
                DialogResult = dialogResult;
        }

        /// <summary>
        /// The model is kept both for the view and for SetRedirection, which calls Changed on it.
        /// </summary>
        public void SetTableModel(PlaceholderModel2 tableModel)
        {
            _model = tableModel;
            _tree.Model = tableModel;
        }

        /// <summary>
        /// Only the Update position is handled; requests for any other editor position are ignored.
        /// </summary>
        public void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
        {
            if (eEditorPosition == EEditorPosition.Update)
                _updateButton.Enabled = bEnable;
        }
    }
}
