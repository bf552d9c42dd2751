/*
 * Two-page wizard that asks where a license should go, the workstation or an embedded device, and
 * in which kind of container, dongle or soft container, then exposes that choice as a license
 * context. Radio-button states are restored from OptionsHelper when the wizard control loads and
 * are written back when the form closes. Next and Back call UpdatePageSequence before and after
 * SelectPage, so _previousPage and _nextPage describe the neighbors of the page currently shown
 * and the buttons match it. When Next is pressed with no page after the current one, the dialog
 * closes with OK; if the device option is checked, GetOnlineDevice asks the user for a target and
 * resolves it to an online device, which Context later hands out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DeviceEditor;
using PELTELOR.ElreVia.LicenseManagement;
using PELTELOR.ElreVia.ControlsContrib.Controls;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.DeviceObject;

namespace LicenseManager
{
    [AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_installing_license.htm")]
    public class LicenseManagerSelectionWizardDialog : PELTELOR.ElreVia.ControlsContrib.Forms.WizardDialog
    {
        #region Enumerations

        /// <summary>
        /// Decides which pages CalculateVisibleWizardPages returns: Target yields both pages in
        /// order, Container only the container page. The constructor starts in Target.
        /// </summary>
        private enum State
        {
            Target,
            Container,
        }

        #endregion

        #region Members

        /// <summary>
        /// The previous page that will be loaded by clicking the Back button
        /// </summary>
        private WizardPage _previousPage;

        /// <summary>
        /// The next page that will be loaded by clicking the Next button
        /// </summary>
        private WizardPage _nextPage;

        /// <summary>
        /// The current view state of the panel
        /// </summary>
        private State _state;

        /// <summary>
        /// Reference to the selected device
        /// </summary>
        private IOnlineDevice _selectedDevice;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Designer-created pages and controls; the constructor replaces the picture boxes'
        /// designer images through GetImage.
        /// </summary>
        private PELTELOR.ElreVia.ControlsContrib.Controls.WizardPage _selectTargetPage;
        private PELTELOR.ElreVia.ControlsContrib.Controls.WizardPage _selectContainerPage;
        private System.Windows.Forms.RadioButton _rbDevice;
        private System.Windows.Forms.RadioButton _rbWorkstation;
        private System.Windows.Forms.RadioButton _rbSoftContainer;
        private System.Windows.Forms.RadioButton _rbDongle;
        private PictureBox _pbSoftcontainer;
        private PictureBox _pbDongle;
        private PictureBox _pbWorkstation;
        private PictureBox _pbDevice;

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// No Finish button is offered because the wizard completes through Next on the last page,
        /// as handled in OnNextClick.
        /// </summary>
        public LicenseManagerSelectionWizardDialog()
        {
            InitializeComponent();

            _state = State.Target;

            wizardControl.ShowFinishButton = PELTELOR.ElreVia.ControlsContrib.Controls.WizardControl.Status.Disabled;

            // Must run after InitializeComponent, which first assigns the built-in resource images
            // that these lines overwrite.
            _pbWorkstation.Image = GetImage(LicenseSelectionImage.Workstation);
            _pbDevice.Image = GetImage(LicenseSelectionImage.Device);
            _pbDongle.Image = GetImage(LicenseSelectionImage.Dongle);
            _pbSoftcontainer.Image = GetImage(LicenseSelectionImage.Softcontainer);
        }

        /// <summary>
        /// Takes the built-in resource image for the kind, then lets the optional image provider
        /// override it; a null result from the provider, or no provider at all, keeps the built-in
        /// image. A kind outside the four cases yields null unless the provider supplies one.
        /// </summary>
        private Image GetImage(LicenseSelectionImage imageKind)
        {
            Image result = null;
            switch (imageKind)
            {
                case LicenseSelectionImage.Workstation:
                    result = Properties.Resources.laptop_ELREVIA;
                    break;
                case LicenseSelectionImage.Device:
                    result = Properties.Resources.plc;
                    break;
                case LicenseSelectionImage.Dongle:
                    result = Properties.Resources.dongl_small;
                    break;
                case LicenseSelectionImage.Softcontainer:
                    result = Properties.Resources.softcontainer;
                    break;
            }
            // The null-conditional call yields null when no provider is registered, so the
            // built-in image is kept.
            var customImage = APEnvironment.ImageProviderOrNull?.GetImage(imageKind);
            if (customImage != null)
            {
                result = customImage;
            }
            return result;
        }

        /// <summary>
        /// Handler for the wizard control's Load event, wired in InitializeComponent, so the
        /// controls exist by the time it runs.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            // Radio buttons on the same page are mutually exclusive, so if both stored flags of a
            // pair are true the later assignment wins, and if both are false neither button starts
            // checked.
            _rbWorkstation.Checked = OptionsHelper.WorkstationChecked;
            _rbDevice.Checked = OptionsHelper.DeviceChecked;
            _rbDongle.Checked = OptionsHelper.DongleChecked;
            _rbSoftContainer.Checked = OptionsHelper.SoftcontainerChecked;

            wizardControl.Picture = null;

            // Determine the current pages to be displayed
            UpdatePageSequence(true);

            Activate();
        }

        /// <summary>
        /// Runs on every close, for OK and Cancel alike, so the next instance of the dialog opens
        /// with the same choices.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            OptionsHelper.WorkstationChecked = _rbWorkstation.Checked;
            OptionsHelper.DeviceChecked = _rbDevice.Checked;
            OptionsHelper.DongleChecked = _rbDongle.Checked;
            OptionsHelper.SoftcontainerChecked = _rbSoftContainer.Checked;
        }

        /// <summary>
        /// Handles the Next button click
        /// </summary>
        protected override void OnNextClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // No page follows the current one, so Next acts as the finish step.
            if (_nextPage == null)
            {
                // The result and close request come before the device lookup; the device selection
                // dialog is shown with the application's frame form as owner.
                DialogResult = DialogResult.OK;
                Close();
                if (_rbDevice.Checked)
                {
                    // The wait cursor covers the project scan and device creation; _selectedDevice
                    // stays null when the user selects nothing or the target cannot be resolved.
                    Cursor.Current = Cursors.WaitCursor;
                    _selectedDevice = GetOnlineDevice();
                    Cursor.Current = Cursors.Default;
                }

                return;
            }

            // The first call refreshes _nextPage from the page shown now; after switching, the
            // second call recomputes the neighbors for the new page so the Back button state
            // matches it.
            UpdatePageSequence(false);
            SelectPage(_nextPage);
            UpdatePageSequence(false);
            // The page has already been switched here, so the click is marked as handled through
            // Cancel.
            e.Cancel = true;
        }

        /// <summary>
        /// Uses a custom device selection provider from LicenseHelper when it implements
        /// ISelectDeviceService2, otherwise the environment's default service. Returns null when
        /// nothing is selected or the target lacks identification data (after an error message).
        /// Otherwise it reuses the online device of a project device object whose address in use
        /// equals the selected address, or creates a new one; in both cases the target description
        /// is attached when the device supports IOnlineDevice21.
        /// </summary>
        private IOnlineDevice5 GetOnlineDevice()
        {
            ISelectDeviceService2 selectDeviceSvc = null;
            selectDeviceSvc = LicenseHelper.GetCustomSelectDeviceProvider() as ISelectDeviceService2;
            if (selectDeviceSvc == null)
            {
                selectDeviceSvc = APEnvironment.CreateSelectDeviceService();
            }
            IOnlineDevice5 onlineDevice = null;
            IDeviceIdentification devIdentificationInfo = null;
            ITargetDescription2 targetInfo = null;
            string targetName = null;

            // The service fills the three ref values; all three staying null is treated as a
            // cancelled selection.
            selectDeviceSvc.Invoke(APEnvironment.FrameForm, ref targetName, ref targetInfo, ref devIdentificationInfo);

            var targetInfoOriginal = targetInfo as ITargetDescription4;
            if (targetInfoOriginal is not null)
            {
                var serialNumberDefaultTarget = targetInfoOriginal.SerialNumber;
            }

            if (targetName == null && targetInfo == null && devIdentificationInfo == null)
            {
                return onlineDevice;
            }

            // Without identification data no online device can be built; the error text shows the
            // address in brackets, for example an address A becomes "[A]", or a dash when there is
            // none.
            if (devIdentificationInfo == null)
            {
                string ip = "-";
                if (targetInfo.Address != null)
                {
                    ip = "[" + targetInfo.Address + "]";
                }
                APEnvironment.MessageService.Error(String.Format(Properties.Resources.SpecifiedDeviceNotFound, ip), "LicenseManager_Error_NoDevice");
                return onlineDevice;
            }


            // Scans every object of the primary project; only device objects are asked for an
            // online device, and the first whose address in use equals the selected address is
            // reused and the loop stops.
            if (APEnvironment.Engine.Projects.PrimaryProject != null)
            {
                int handle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
                foreach (Guid guid in APEnvironment.ObjectMgr.GetAllObjects(handle))
                {
                    IMetaObjectStub obj = APEnvironment.ObjectMgr.GetMetaObjectStub(handle, guid);
                    if (typeof(IDeviceObject).IsAssignableFrom(obj.ObjectType))
                    {
                        // An exception while querying one object is swallowed, so the scan
                        // continues with the next object.
                        try
                        {
                            if (APEnvironment.OnlineMgr.GetOnlineDevice(guid) is IOnlineDevice5 existingOnlineDevice)
                            {
                                IDeviceAddress currentTargetAddress = existingOnlineDevice.GetDeviceAddressInUse();
                                if (currentTargetAddress != null && currentTargetAddress.Equals(targetInfo?.Address))
                                {
                                    onlineDevice = existingOnlineDevice;
                                    (onlineDevice as IOnlineDevice21)?.SetTargetDescription(targetInfo);
                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // No matching project device was found, so a new online device is created from the
            // selected name, address and identification.
            if (onlineDevice == null)
            {
                onlineDevice = APEnvironment.OnlineMgr.CreateOnlineDevice(targetName, targetInfo.Address,
                    devIdentificationInfo, true) as IOnlineDevice5;
                (onlineDevice as IOnlineDevice21)?.SetTargetDescription(targetInfo);
            }

            return onlineDevice;
        }

        /// <summary>
        /// Handles the Cancel button click
        /// </summary>
        protected override void OnCancelClick(object sender, EventArgs e)
        {
            // Only sets the result; the radio selections are still stored by OnClosing.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Handles the Back button click
        /// </summary>
        protected override void OnBackClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Same refresh-switch-refresh sequence as OnNextClick, moving to _previousPage; Back
            // is disabled whenever that page is null.
            UpdatePageSequence(false);
            SelectPage(_previousPage);
            UpdatePageSequence(false);
            e.Cancel = true;
        }

        /// <summary>
        /// Update the page sequence based on the current settings in the form
        /// </summary>
        /// <param name="bInitialCall">True if this is the initial call from the Load event handler</param>
        private void UpdatePageSequence(bool bInitialCall)
        {
            // Neighbors come from the visible list, not the control's full page list. Example in
            // Target state: on the target page the index is 0, giving no previous page and the
            // container page as next; on the container page the index is 1, giving the target page
            // as previous and no next, so Next then finishes.
            WizardPage[] vecWizardPage = CalculateVisibleWizardPages();

            WizardPage wizardPageSelected;
            if (bInitialCall)
            {
                // On the first call the first visible page is forced, overriding the designer's
                // SelectedIndex of 1.
                SelectPage(vecWizardPage[0]);
                wizardPageSelected = vecWizardPage[0];
            }
            else
            {
                wizardPageSelected = GetSelectedPage();
            }

            // A page missing from the visible list gives -1, which leaves _previousPage null and
            // makes the first visible page the next one.
            int nSelectedIndex = Array.IndexOf(vecWizardPage, wizardPageSelected);

            _previousPage = null;
            if (nSelectedIndex > 0)
            {
                _previousPage = vecWizardPage[nSelectedIndex - 1];
            }

            _nextPage = null;
            if (nSelectedIndex < (vecWizardPage.Length - 1))
            {
                _nextPage = vecWizardPage[nSelectedIndex + 1];
            }

            // Next stays enabled even on the last page because it doubles as finish; Finish,
            // Close, Help and Update stay off.
            wizardControl.EnableBackButton = _previousPage != null ? WizardControl.Status.Enabled : WizardControl.Status.Disabled;
            wizardControl.EnableCancelButton = WizardControl.Status.Enabled;
            wizardControl.EnableCloseButton = WizardControl.Status.Disabled;
            wizardControl.ShowFinishButton = WizardControl.Status.Disabled;
            wizardControl.EnableHelpButton = WizardControl.Status.Disabled;
            wizardControl.EnableNextButton = WizardControl.Status.Enabled;
            wizardControl.EnableUpdateButton = WizardControl.Status.Disabled;
        }

        // calculate which pages out of all configured pages are visible
        private WizardPage[] CalculateVisibleWizardPages()
        {
            // The order of each returned array defines the Back and Next order.
            switch (_state)
            {
                case State.Target:
                    return new [] {_selectTargetPage, _selectContainerPage};
                case State.Container:
                    return new [] {_selectContainerPage};
                default:
                    return null; // never happens
            }
        }

        /// <summary>
        /// Set the currently active page
        /// </summary>
        private void SelectPage(WizardPage wizardPage)
        {
            // Looks the page up in the control's full page collection, then shows its caption as
            // the wizard title.
            wizardControl.SelectedIndex = wizardControl.WizardPages.IndexOf(wizardPage);
            wizardControl.Title = wizardPage.CaptionTitle;
        }

        // get currently selected page
        private WizardPage GetSelectedPage()
        {
            return wizardControl.WizardPages[wizardControl.SelectedIndex];
        }

        #endregion

        /// <summary>
        /// Built anew on every read from the current radio states and the device chosen when the
        /// wizard finished.
        /// </summary>
        internal ILicenseContext Context
        {
            get { return GetContext(); }
        }

        private ILicenseContext GetContext()
        {
            // Any state other than workstation checked maps to embedded, and any other than dongle
            // checked maps to soft container, so a state with no button checked still yields a
            // context.
            LicenseTarget target = _rbWorkstation.Checked ? LicenseTarget.Workstation : LicenseTarget.Embedded;
            LicenseContainer container = _rbDongle.Checked ? LicenseContainer.Dongle : LicenseContainer.SoftContainer;
            return new LicenseManagementContext(target, container, _selectedDevice);
        }

        #region Windows Forms Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Designer-generated code

        /// <summary>
        /// Builds both pages, assigns images and texts from resources, adds the pages in
        /// target-then-container order and hooks OnLoad to the wizard control's Load event.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseManagerSelectionWizardDialog));
            this._selectTargetPage = new PELTELOR.ElreVia.ControlsContrib.Controls.WizardPage();
            this._pbDevice = new System.Windows.Forms.PictureBox();
            this._pbWorkstation = new System.Windows.Forms.PictureBox();
            this._rbDevice = new System.Windows.Forms.RadioButton();
            this._rbWorkstation = new System.Windows.Forms.RadioButton();
            this._selectContainerPage = new PELTELOR.ElreVia.ControlsContrib.Controls.WizardPage();
            this._pbSoftcontainer = new System.Windows.Forms.PictureBox();
            this._pbDongle = new System.Windows.Forms.PictureBox();
            this._rbSoftContainer = new System.Windows.Forms.RadioButton();
            this._rbDongle = new System.Windows.Forms.RadioButton();
            this._selectTargetPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pbDevice)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._pbWorkstation)).BeginInit();
            this._selectContainerPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pbSoftcontainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._pbDongle)).BeginInit();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.SelectedIndex = 1;
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.WizardPages.AddRange(new PELTELOR.ElreVia.ControlsContrib.Controls.WizardPage[] {
            this._selectTargetPage,
            this._selectContainerPage});
            this.wizardControl.Load += new System.EventHandler(this.OnLoad);
            // 
            // _selectTargetPage
            // 
            resources.ApplyResources(this._selectTargetPage, "_selectTargetPage");
            this._selectTargetPage.Controls.Add(this._pbDevice);
            this._selectTargetPage.Controls.Add(this._pbWorkstation);
            this._selectTargetPage.Controls.Add(this._rbDevice);
            this._selectTargetPage.Controls.Add(this._rbWorkstation);
            this._selectTargetPage.FullPage = false;
            this._selectTargetPage.Name = "_selectTargetPage";
            this._selectTargetPage.Selected = false;
            // 
            // _pbDevice
            // 
            this._pbDevice.Image = global::LicenseManager.Properties.Resources.plc;
            resources.ApplyResources(this._pbDevice, "_pbDevice");
            this._pbDevice.Name = "_pbDevice";
            this._pbDevice.TabStop = false;
            // 
            // _pbWorkstation
            // 
            this._pbWorkstation.Image = global::LicenseManager.Properties.Resources.laptop_ELREVIA;
            resources.ApplyResources(this._pbWorkstation, "_pbWorkstation");
            this._pbWorkstation.Name = "_pbWorkstation";
            this._pbWorkstation.TabStop = false;
            // 
            // _rbDevice
            // 
            resources.ApplyResources(this._rbDevice, "_rbDevice");
            this._rbDevice.Name = "_rbDevice";
            this._rbDevice.TabStop = true;
            this._rbDevice.UseVisualStyleBackColor = true;
            // 
            // _rbWorkstation
            // 
            resources.ApplyResources(this._rbWorkstation, "_rbWorkstation");
            this._rbWorkstation.Name = "_rbWorkstation";
            this._rbWorkstation.TabStop = true;
            this._rbWorkstation.UseVisualStyleBackColor = true;
            // 
            // _selectContainerPage
            // 
            resources.ApplyResources(this._selectContainerPage, "_selectContainerPage");
            this._selectContainerPage.Controls.Add(this._pbSoftcontainer);
            this._selectContainerPage.Controls.Add(this._pbDongle);
            this._selectContainerPage.Controls.Add(this._rbSoftContainer);
            this._selectContainerPage.Controls.Add(this._rbDongle);
            this._selectContainerPage.FullPage = false;
            this._selectContainerPage.Name = "_selectContainerPage";
            // 
            // _pbSoftcontainer
            // 
            this._pbSoftcontainer.Image = global::LicenseManager.Properties.Resources.softcontainer;
            resources.ApplyResources(this._pbSoftcontainer, "_pbSoftcontainer");
            this._pbSoftcontainer.Name = "_pbSoftcontainer";
            this._pbSoftcontainer.TabStop = false;
            // 
            // _pbDongle
            // 
            this._pbDongle.Image = global::LicenseManager.Properties.Resources.dongl_small;
            resources.ApplyResources(this._pbDongle, "_pbDongle");
            this._pbDongle.Name = "_pbDongle";
            this._pbDongle.TabStop = false;
            // 
            // _rbSoftContainer
            // 
            resources.ApplyResources(this._rbSoftContainer, "_rbSoftContainer");
            this._rbSoftContainer.Name = "_rbSoftContainer";
            this._rbSoftContainer.TabStop = true;
            this._rbSoftContainer.UseVisualStyleBackColor = true;
            // 
            // _rbDongle
            // 
            resources.ApplyResources(this._rbDongle, "_rbDongle");
            this._rbDongle.Name = "_rbDongle";
            this._rbDongle.TabStop = true;
            this._rbDongle.UseVisualStyleBackColor = true;
            // 
            // LicenseManagerSelectionWizardDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseManagerSelectionWizardDialog";
            this.ShowIcon = false;
            this._selectTargetPage.ResumeLayout(false);
            this._selectTargetPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pbDevice)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._pbWorkstation)).EndInit();
            this._selectContainerPage.ResumeLayout(false);
            this._selectContainerPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._pbSoftcontainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._pbDongle)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #endregion
    }
}
