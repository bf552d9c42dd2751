/*
 * Builds the add-library window around the library browser, then hands the browser to a controller
 * that gets this form back as its model listener and switches OK through SetEnabled. OK, Enter and
 * a double-click on a row all go through Apply, which asks the controller to apply the selection.
 * Only when that succeeds does the form keep AddResult, set DialogResult to OK and close. Cancel
 * and Escape tell the controller to discard changes, and the button's DialogResult closes the
 * form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
    /// <summary>
    /// The add-library dialog: the library browser and OK/Cancel; the controller decides what is
    /// added.
    /// </summary>
    internal class AddManagedLibraryDialog : Form, IAddManagedLibraryModelListener
    {
        private readonly AddManagedLibraryBrowserControl _browser;
        private readonly Button _okButton;
        private readonly Button _cancelButton;
        private readonly IAddManagedLibraryViewListener _viewListener;

        internal AddManagedLibraryDialog(int nProjectHandle, Guid objectGuid)
        {
            Text = Strings.AddLibraryDialogCaption;
            Size = new Size(600, 500);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            _browser = new AddManagedLibraryBrowserControl { Dock = DockStyle.Fill, Owner = this };
            _okButton = new Button { Text = Strings.OK, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            _cancelButton = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            // With right-to-left flow the first control added sits at the far right, so Cancel
            // ends up to the right of OK.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 35 };
            buttons.Controls.Add(_cancelButton);
            buttons.Controls.Add(_okButton);
            Controls.Add(_browser);
            Controls.Add(buttons);
            AcceptButton = _okButton;
            CancelButton = _cancelButton;
            _okButton.Click += (s, e) => Apply();
            _cancelButton.Click += (s, e) => _viewListener.DiscardChanges();
            _browser.SelectionChanged += (s, e) => _viewListener.LibraryBrowserSelectionChanged();
            // A double-click applies only while OK is enabled, so it cannot add anything the
            // controller has not allowed.
            _browser.ItemDoubleClick += (s, e) => { if (_okButton.Enabled) Apply(); };

            _viewListener = new AddManagedLibraryController(this);
            _viewListener.Initialize(nProjectHandle, objectGuid, _browser);
            // This is set after Initialize, so OK starts disabled whatever the controller did
            // during initialization; only a later SetEnabled call can enable it.
            _okButton.Enabled = false;
        }

        /// <summary>
        /// What is to be added after OK.
        /// </summary>
        internal IEnumerable<AbstractAddInfo> AddResult { get; private set; }

        internal AddManagedLibraryBrowserControl Browser => _browser;

        private void Apply()
        {
            if (_viewListener.ApplyChanges(out IEnumerable<AbstractAddInfo> addResult))
            {
                AddResult = addResult;
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        public void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
        {
            if (eEditorPosition == EEditorPosition.Ok)
                _okButton.Enabled = bEnable;
        }
    }
}
