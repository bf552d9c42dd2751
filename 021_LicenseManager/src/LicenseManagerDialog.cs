/*
 * Shows license containers and their licenses in a tree, fills read-only detail boxes for the
 * selected license, and offers per-container actions through a drop-down button. Initialize must
 * run before the dialog is shown, because it sets the provider and context that every refresh
 * reads. SetDefaultValues supplies the server and firm codes that are handed to the update wizard.
 * When the dialog is shown, RefreshLicenses collects all containers and licenses into
 * _containerToLicenses, rebuilds the tree model and selects the first container. Each selection
 * change refills the detail boxes and rebuilds the action menu, and every action dialog ends in a
 * further refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Reporting;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Controls.ControlExtension;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Controls.Collections;
using PELTELOR.ElreVia.LicenseManagement;
using WibuCmNET;
using LicenseManager.Properties;

namespace LicenseManager
{
    [AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_license_manager.htm")]
    public partial class LicenseManagerDialog : Form
    {
        /// <summary>
        /// Set by Initialize to the first created provider that accepts the context; used by every
        /// refresh.
        /// </summary>
        private ILicenseProvider _provider;
        private ILicenseContext _context;
        /// <summary>
        /// Holds the result of the last refresh; the update wizard and the return dialog read it,
        /// and it contains only containers that implement ILicenseContainer3.
        /// </summary>
        private IDictionary<ILicenseContainer3, IEnumerable<ILicenseInfo>> _containerToLicenses;

        /// <summary>
        /// Converts the green, yellow and red icons from the resources into bitmaps for the legend
        /// panel's picture boxes.
        /// </summary>
        public LicenseManagerDialog()
        {
            InitializeComponent();

            this._greenPictureBox.Image = Bitmap.FromHicon(global::LicenseManager.Properties.Resources.Green.Handle);
            this._yellowPictureBox.Image = Bitmap.FromHicon(global::LicenseManager.Properties.Resources.Yellow.Handle);
            this._redPictureBox.Image = Bitmap.FromHicon(global::LicenseManager.Properties.Resources.Red.Handle);
        }

        /// <summary>
        /// Throws ArgumentNullException for a null context and ApplicationException naming the
        /// target when no provider accepts it; _context is assigned only after a provider was
        /// found.
        /// </summary>
        public void Initialize(ILicenseContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The query is lazy, so FirstOrDefault below stops asking providers once the first one
            // accepts the context.
            var providers = from provider in APEnvironment.CreateLicenseProviders()
                            where provider.AcceptsTarget(context) == true
                            select provider;

            _provider = providers.FirstOrDefault();
            if (_provider == null)
            {
                throw new ApplicationException(string.Format(Resources.NoLicenseProviderFound, context.Target));
            }

            _context = context;
        }

        /// <summary>
        /// An empty or null server name is rejected, but the firm code list is stored unchecked, so
        /// it may be null; both are passed as they are to the update wizard.
        /// </summary>
        public void SetDefaultValues(string stDefaultLicenseServer, IEnumerable<uint> defaultFirmCodes)
        {
            if (string.IsNullOrEmpty(stDefaultLicenseServer))
            {
                throw new ArgumentNullException("stDefaultLicenseServer");
            }

            DefaultLicenseServer = stDefaultLicenseServer;
            DefaultFirmCodes = defaultFirmCodes;
        }

        public string DefaultLicenseServer { get; private set; }
        public IEnumerable<uint> DefaultFirmCodes { get; private set; }

        /// <summary>
        /// Gives the tree an empty model so it has one before the first refresh, which only happens
        /// in the Shown handler.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            _licensesView.Model = new LicensesModel();
        }

        /// <summary>
        /// Rebuilds the whole view from the provider; any exception is reported through the message
        /// service and disables the update button, and the cursor is reset in the finally block in
        /// both cases.
        /// </summary>
        private void RefreshLicenses()
        {
            try
            {
                // start wait cursor
                Cursor.Current = Cursors.WaitCursor;

                _containerToLicenses = CollectLicenses(_provider, _context);

                _licensesView.Model = null; // HACK: reset model to force control to reload
                _licensesView.Model = new LicensesModel(_containerToLicenses, _context);
                // Expanding all nodes makes each container's licenses visible without user clicks.
                _licensesView.ExpandAll();
                RefreshProductInfo();
                UpdateStates();

                // Only the first top-level node is checked; if it is not a ContainerNode, nothing
                // gets selected.
                if (_licensesView.Model.Sentinel.ChildCount > 0)
                {
                    var containerNode = _licensesView.Model.Sentinel.GetChild(0) as ContainerNode;
                    if (containerNode != null)
                    {
                        _licensesView.GetViewNode(containerNode).Selected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                APEnvironment.MessageService.Error(ex.Message, "LicenseManagerErrorRefreshLicenses");
                _updateLicensesButton.Enabled = false;
            }
            finally
            {
                // stop wait cursor
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The licenses of each container are copied with ToList, so later reads of the map do not
        /// query the provider again. Containers that are not ILicenseContainer3 are skipped after
        /// their licenses are fetched. Dictionary.Add throws if the same container appears twice,
        /// and that exception reaches the catch block in RefreshLicenses.
        /// </summary>
        private IDictionary<ILicenseContainer3, IEnumerable<ILicenseInfo>> CollectLicenses(ILicenseProvider provider, ILicenseContext context)
        {
            IDictionary<ILicenseContainer3, IEnumerable<ILicenseInfo>> containerToLicense = new Dictionary<ILicenseContainer3, IEnumerable<ILicenseInfo>>();
            foreach (ILicenseContainer container in provider.GetAllContainer(context))
            {
                var licenses = provider.GetAllLicenses(context, container).ToList();
                ILicenseContainer3 container3 = container as ILicenseContainer3;
                if (container3 != null)
                {
                    containerToLicense.Add(container3, licenses);
                }
            }

            return containerToLicense;
        }

        /// <summary>
        /// Null unless exactly one node is selected and it maps to a ContainerNode; selecting a
        /// license node therefore also yields null.
        /// </summary>
        private ContainerNode SelectedContainer
        {
            get
            {
                if (_licensesView.SelectedNodes != null && _licensesView.SelectedNodes.Count == 1)
                {
                    return _licensesView.GetModelNode(_licensesView.SelectedNodes[0]) as ContainerNode;
                }
                return null;
            }
        }

        /// <summary>
        /// Fills the eleven detail boxes from the selected license node, or clears all of them when
        /// nothing or a container is selected.
        /// </summary>
        private void RefreshProductInfo()
        {
            LicenseNode selectedLicenseNode = null;
            if (_licensesView.SelectedNodes != null && _licensesView.SelectedNodes.Count == 1)
            {
                var selectedNode = _licensesView.SelectedNodes[0];
                selectedLicenseNode = _licensesView.GetModelNode(selectedNode) as LicenseNode;
            }

            if (selectedLicenseNode != null)
            {
                _nameTextBox.Text = selectedLicenseNode.Name;
                _companyTextBox.Text = selectedLicenseNode.Company;
                _unitCounterTextBox.Text = selectedLicenseNode.UnitCounter;
                _licenseQuantityTextBox.Text = selectedLicenseNode.Quantity;
                _usagePeriodTextBox.Text = selectedLicenseNode.UsagePeriod;
                _featureMapTextBox.Text = selectedLicenseNode.FeatureMap;
                _activationTimeTextBox.Text = selectedLicenseNode.ActivationTime;
                _expirationTimeTextBox.Text = selectedLicenseNode.ExpirationTime;
                _firmCodeTextBox.Text = selectedLicenseNode.FirmCode;
                _productCodeTextBox.Text = selectedLicenseNode.ProductCode;
                _descriptionTextBox.Text = selectedLicenseNode.Description;
            }
            else
            {
                _nameTextBox.Text = string.Empty;
                _companyTextBox.Text = string.Empty;
                _unitCounterTextBox.Text = string.Empty;
                _licenseQuantityTextBox.Text = string.Empty;
                _usagePeriodTextBox.Text = string.Empty;
                _featureMapTextBox.Text = string.Empty;
                _activationTimeTextBox.Text = string.Empty;
                _expirationTimeTextBox.Text = string.Empty;
                _firmCodeTextBox.Text = string.Empty;
                _productCodeTextBox.Text = string.Empty;
                _descriptionTextBox.Text = string.Empty;
            }
        }

        /// <summary>
        /// Each action is added only if a container is selected and reports the matching
        /// capability; without a container, the null-conditional chain gives null and the ?? false
        /// skips the entry.
        /// </summary>
        private ContextMenuStrip BuildContextMenu()
        {
            var buttons = new ContextMenuStrip();
            if (SelectedContainer?.Container.CanBlink ?? false)
            {
                // The handler reads SelectedContainer again at click time rather than keeping the
                // container that was selected when the menu was built.
                buttons.Items.Add(new ToolStripButton(Strings.Blink, null, (sender, args) =>
                {
                    Cursor = Cursors.WaitCursor;
                    SelectedContainer.Container.Blink();
                    Cursor = Cursors.Default;
                }));
            }

            if (SelectedContainer?.Container.CanReturnLicense ?? false)
            {
                buttons.Items.Add(new ToolStripButton(Strings.LicenseManagerDialogCmReturnLicense, null, OnBtnReturnLicenseClick));
            }

            if (SelectedContainer?.Container.CanRestoreLicense ?? false)
            {
                buttons.Items.Add(new ToolStripButton(Strings.LicenseManagerDialogCmRestoreLicense, null, OnBtnRestoreLicenseClick));
            }

            if (SelectedContainer?.Container.CanBorrowLicense ?? false)
            {
                buttons.Items.Add(new ToolStripButton(Strings.LicenseManagerDialogCmBorrowLicense, null, OnBtnBorrowLicenseClick));
            }

            // Added whatever the selection is, so the menu always has at least this entry.
            buttons.Items.Add(new ToolStripButton(Strings.RefreshContainer, null, (sender, args) => { RefreshLicenses(); }));

            if (buttons.Items.Count > 0)
            {
                var dummy = new ToolStripButton("Dummy", null);
                dummy.Visible = false;
                buttons.Items.Add(dummy);
            }
            else
            {
                buttons = null;
            }

            return buttons;
        }

        #region Events

        /// <summary>
        /// The button is disabled while the wizard is open, which stops a second click from opening
        /// another one. Licenses are reloaded only when the wizard returns OK, and the finally
        /// block enables the button again.
        /// </summary>
        private void _updateLicensesButton_Click(object sender, EventArgs e)
        {
            try
            {
                _updateLicensesButton.Enabled = false;

                UpdateLicensesWizardDialog updateLicensesWizardDialog = new UpdateLicensesWizardDialog();
                updateLicensesWizardDialog.Initialize(_containerToLicenses, DefaultLicenseServer, DefaultFirmCodes, _context);
                if (updateLicensesWizardDialog.ShowDialog(this) == DialogResult.OK)
                {
                    RefreshLicenses();
                }
            }
            catch (EndOfBufferException)
            {
                // Falls back to this fixed text unless a selected container has a non-empty
                // display name.
                string containerErrorString = "Container not found.";
                if (SelectedContainer != null && SelectedContainer.Container != null && !string.IsNullOrEmpty(SelectedContainer.Container.DisplayName))
                {
                    containerErrorString = string.Format(Strings.ContainerNotFound, SelectedContainer.Container.DisplayName);
                }
                APEnvironment.MessageService.Error(containerErrorString, "UpdateLicenseDialog_InitException1");
            }
            catch (Exception ex)
            {
                APEnvironment.MessageService.Error(ex.Message, "UpdateLicenseDialog_InitException2");
            }
            finally
            {
                _updateLicensesButton.Enabled = true;
            }
        }

        /// <summary>
        /// Shows the borrow dialog for the selected container and then refreshes, whatever the
        /// dialog returned.
        /// </summary>
        private void OnBtnBorrowLicenseClick(object sender, EventArgs e)
        {
            // start wait cursor
            Cursor.Current = Cursors.WaitCursor;
            BorrowLicense();
            RefreshLicenses();

            // stop wait cursor
            Cursor.Current = Cursors.Default;
        }

        private void BorrowLicense()
        {
            new BorrowLicenseDialog(SelectedContainer.Container).ShowDialog();
        }

        /// <summary>
        /// The refresh happens inside ReturnLicense, after its modal dialog has closed.
        /// </summary>
        private void OnBtnReturnLicenseClick(object sender, EventArgs e)
        {
            // start wait cursor
            Cursor.Current = Cursors.WaitCursor;
            ReturnLicense();

            // stop wait cursor
            Cursor.Current = Cursors.Default;
        }

        private void ReturnLicense()
        {
            ReturnLicensesDialog returnLicensesDialog = new ReturnLicensesDialog();
            var containerNode = SelectedContainer;
            // Uses the selected container as the key into the last refresh's map;
            // KeyNotFoundException follows if that container is not in it.
            returnLicensesDialog.Initialize(containerNode.Container, _containerToLicenses[SelectedContainer.Container]);
            returnLicensesDialog.ShowDialog();
            RefreshLicenses();
        }

        private void OnBtnRestoreLicenseClick(object sender, EventArgs e)
        {
            // start wait cursor
            Cursor.Current = Cursors.WaitCursor;
            RestoreLicense();

            // stop wait cursor
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Same pattern as ReturnLicense, except that the dialog receives the context and not the
        /// license list.
        /// </summary>
        private void RestoreLicense()
        {
            RestoreLicensesDialog restorelicensesdialog = new RestoreLicensesDialog();
            var containerNode = SelectedContainer;
            restorelicensesdialog.Initialize(_context, containerNode.Container);
            restorelicensesdialog.ShowDialog();
            RefreshLicenses();
        }

        /// <summary>
        /// Releasing any key while the form has key events triggers a complete reload from the
        /// provider.
        /// </summary>
        private void LicenseManagerDialog_KeyUp(object sender, KeyEventArgs e)
        {
            RefreshLicenses();
        }

        private void _licensesView_SelectionChanged(object sender, EventArgs e)
        {
            RefreshProductInfo();
            UpdateStates();
        }

        /// <summary>
        /// Rebuilds the menu on every call, so its entries match the current selection; the
        /// drop-down is enabled only when a menu with items exists.
        /// </summary>
        private void UpdateStates()
        {
            var contextMenu = BuildContextMenu();
            _additionalFunctionsButton.Menu = contextMenu;
            _additionalFunctionsButton.Enabled = contextMenu != null && contextMenu.Items.Count > 0;
            _updateLicensesButton.Refresh();
        }

        /// <summary>
        /// Repaints the form first, so it is drawn before the blocking license collection starts.
        /// </summary>
        private void LicenseManagerDialog_Shown(object sender, EventArgs e)
        {
            this.Refresh();
            RefreshLicenses();
        }

        #endregion
    }
}
