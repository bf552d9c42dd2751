using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog;

namespace PELTELOR.ElreVia.LibManEditor.Placeholder.RequiredLibraries
{
    /// <summary>
    /// The placeholders that resolve to older libraries than the application requires; they can be
    /// set to the newest installed versions, OK redirects them.
    /// </summary>
    internal class TooOldPlaceholderResolutionsDialog : Form, ITooOldPlaceholderResolutionsModelListener
    {
        private readonly TreeTableView _tree = new TreeTableView { Dock = DockStyle.Fill };
        private readonly Button _newestButton = new Button { Text = Strings.SetAllToNewest, AutoSize = true };
        private readonly Button _okButton = new Button { Text = Strings.OK, AutoSize = true };
        private readonly TooOldPlaceholderResolutionsController _controller;

        internal TooOldPlaceholderResolutionsDialog(int nProjectHandle, Guid libManObjectGuid, IPlaceholderDialogConsumer consumer)
        {
            Text = Strings.TooOldResolutions;
            Size = new Size(620, 320);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, AutoSize = true };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { cancel, _okButton, _newestButton });
            Controls.Add(_tree);
            Controls.Add(buttons);
            AcceptButton = _okButton;
            CancelButton = cancel;
            _controller = new TooOldPlaceholderResolutionsController(this, nProjectHandle, libManObjectGuid, consumer);
            _newestButton.Click += (s, e) => _controller.SetAllItemsToNewestVersion();
            _okButton.Click += (s, e) =>
            {
                _controller.Save();
                DialogResult = DialogResult.OK;
            };
        }

        /// <summary>
        /// Reads the too-old resolutions anew; true if a new enough version is installed for at least
        /// one of the placeholders.
        /// </summary>
        internal bool Reload()
        {
            _controller.Initialize();
            return _controller.NewVersionAvailable(false);
        }

        public void SetTableModel(TooOldPlaceholderResolutionsTreeTableModel tableModel)
        {
            _tree.Model = tableModel;
        }

        /// <summary>
        /// No cell of this dialog is edited in place, so there is no edit to end.
        /// </summary>
        public void EndEdit()
        {
        }
    }
}
