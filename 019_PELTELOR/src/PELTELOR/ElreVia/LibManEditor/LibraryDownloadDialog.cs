/*
 * Windows Forms view of the download controller, which it creates with itself as the model
 * listener. Button clicks are passed to the controller, and the controller answers through
 * SetTableModel, SetEnabled, SetVisible, TaskProgress and EnsureVisible. Initialization waits
 * until the form loads. Because the controller disables Close only while a download runs, closing
 * at that time cancels the download and keeps the form open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The libraries of the library manager that are not installed: the checked ones are
    /// downloaded from the library store and installed, with the state of each and the progress.
    /// </summary>
    internal class LibraryDownloadDialog : Form, ILibraryDownloadModelListener
    {
        private readonly TreeTableView _tree = new TreeTableView { Dock = DockStyle.Fill };
        private readonly ProgressBar _progressBar = new ProgressBar { Dock = DockStyle.Bottom };
        private readonly Button _selectButton = new Button { Text = Strings.CheckUncheck, AutoSize = true };
        private readonly Button _downloadButton = new Button { Text = Strings.StartDownload, AutoSize = true };
        private readonly Button _cancelButton = new Button { Text = Strings.CancelDownload, AutoSize = true };
        private readonly Button _uninstallButton = new Button { Text = Strings.Uninstall, AutoSize = true };
        private readonly Button _closeButton = new Button { Text = Strings.Close, DialogResult = DialogResult.Cancel, AutoSize = true };
        private readonly LibraryDownloadController _controller;
        private readonly IEnumerable<ILibraryDownloadItem> _unavailableLibraries;
        private readonly int _nProjectHandle;
        private readonly Guid _libManObjectGuid;

        internal LibraryDownloadDialog(IEnumerable<ILibraryDownloadItem> unavailableLibraries, int nProjectHandle, Guid libManObjectGuid)
        {
            Text = Strings.DownloadMissingLibrariesCaption;
            Size = new Size(620, 360);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            // With right-to-left flow, the first control added sits at the right: Close, then
            // Uninstall, Cancel, Start and Check/Uncheck leftward.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { _closeButton, _uninstallButton, _cancelButton, _downloadButton, _selectButton });
            // Windows Forms docks controls from the last added to the first, so the buttons take
            // the bottom edge first, the progress bar sits above them and the tree fills the rest.
            Controls.Add(_tree);
            Controls.Add(_progressBar);
            Controls.Add(buttons);
            // Esc triggers Close, whose Cancel dialog result closes the modal form.
            CancelButton = _closeButton;
            _unavailableLibraries = unavailableLibraries;
            _nProjectHandle = nProjectHandle;
            _libManObjectGuid = libManObjectGuid;
            _controller = new LibraryDownloadController(this);
            _selectButton.Click += (s, e) => ToggleSelected();
            _downloadButton.Click += (s, e) => _controller.DownloadMissingLibrariesCompoundAction();
            _cancelButton.Click += (s, e) => _controller.CancelDownload();
            _uninstallButton.Click += (s, e) => _controller.Uninstall();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The tree gets its model and the buttons their first enabling when the form loads,
            // not when it is constructed.
            _controller.Initialize(_unavailableLibraries, _nProjectHandle, _libManObjectGuid);
        }

        /// <summary>
        /// While a download runs, closing cancels it instead.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // A disabled Close means a download is running; the title-bar close and Esc are then
            // turned into a cancel request and the form stays open.
            if (!_closeButton.Enabled)
            {
                _controller.CancelDownload();
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Once the form is closed, the controller stops any download still running.
            _controller.PresentationLayerDestroyed();
            base.OnFormClosed(e);
        }

        private void ToggleSelected()
        {
            // All selected rows take the opposite of the first row's check, e.g. selected rows [x]
            // and [ ] both become [ ].
            LibraryDownloadNode[] nodes = _tree.SelectedNodes.Select(n => _tree.GetModelNode(n)).OfType<LibraryDownloadNode>().ToArray();
            if (nodes.Length > 0)
                _controller.SetSelected(nodes, !_controller.IsSelected(nodes[0]));
        }

        public void SetTableModel(LibraryDownloadTreeModel tableModel)
        {
            _tree.Model = tableModel;
        }

        public void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
        {
            switch (eEditorPosition)
            {
                case EEditorPosition.StartDownload:
                    _downloadButton.Enabled = bEnable;
                    break;
                case EEditorPosition.CancelDownload:
                    _cancelButton.Enabled = bEnable;
                    break;
                case EEditorPosition.Uninstall:
                    _uninstallButton.Enabled = bEnable;
                    break;
                case EEditorPosition.Close:
                    // Check/Uncheck follows Close, so the selection cannot change while a download
                    // runs.
                    _closeButton.Enabled = _selectButton.Enabled = bEnable;
                    break;
            }
        }

        public void SetVisible(EEditorPosition eEditorPosition, bool bVisible)
        {
            if (eEditorPosition == EEditorPosition.ProgressIndicator)
                _progressBar.Visible = bVisible;
        }

        public void TaskProgress(int iProgress)
        {
            // Clamping keeps the value inside the range, since ProgressBar rejects a value outside
            // it, e.g. a total of 320 against a maximum of 300 shows 300.
            _progressBar.Value = Math.Max(_progressBar.Minimum, Math.Min(_progressBar.Maximum, iProgress));
        }

        public void TaskProgress(int iValue, int iMinimum, int iMaximum)
        {
            // The new range is set before the value, so the value is clamped against it.
            _progressBar.Minimum = iMinimum;
            _progressBar.Maximum = iMaximum;
            TaskProgress(iValue);
        }

        public void EnsureVisible(ITreeTableNode node)
        {
            // A model node without a view row is skipped.
            _tree.GetViewNode(node)?.EnsureVisible();
        }
    }
}
