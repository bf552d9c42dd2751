/*
 * Shows a dialog for managing library repositories: the user picks a location and then installs,
 * uninstalls, inspects, exports or trusts the libraries shown in an embedded browser. On load it
 * initializes the browser, checks all repositories for corrupt libraries, fills the location list,
 * sets button states and subscribes to certificate trust notifications, which it drops again when
 * the window handle is destroyed. The location combo box holds the real repositories plus a pseudo
 * entry for all libraries. Changing the combo selection sets the browser's repository filter, and
 * both that change and browser selection changes feed UpdateControlStates, which enables only the
 * actions that fit the current selection.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManEditor.BrowserControl;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Security;

namespace PELTELOR.ElreVia.LibManEditor
{
    [PELTELOR.ElreVia.Core.OnlineHelp.AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_library_repository.htm")]
    [PELTELOR.ElreVia.Core.OnlineHelp.AssociatedOnlineHelpTopic("core.LibManObject.Installation.chm::/library_repository.htm")]
    public class LibraryRepositoryDialog : Form
    {
        /// <summary>
        /// Holds every repository from the library manager followed by
        /// AllManagedLibrariesRepository.Singleton; its SelectedItem is the only place the current
        /// repository is stored.
        /// </summary>
        private System.Windows.Forms.ComboBox _locationComboBox;
        private System.Windows.Forms.Button _editLocationsButton;
        private System.Windows.Forms.Button _installButton;
        private System.Windows.Forms.Button _uninstallButton;
        private System.Windows.Forms.Label _locationLabel;
        private System.Windows.Forms.Button _detailsButton;
        private System.Windows.Forms.Button _dependenciesButton;
        private System.Windows.Forms.Button _closeButton;
        private System.Windows.Forms.Label _locationPathLabel;
        private System.Windows.Forms.Label _divider2;
        private System.Windows.Forms.Label _divider;
        /// <summary>
        /// Library tree; the dialog filters it by repository and reads selections from it as
        /// parallel arrays of libraries and the repositories holding them.
        /// </summary>
        private PELTELOR.ElreVia.LibManEditor.BrowserControl.LibraryBrowserControl _browser;
        private System.Windows.Forms.Button _libraryProfilesButton;
        private System.Windows.Forms.Button _findButton;
        private System.Windows.Forms.Button _exportButton;
        private System.Windows.Forms.Button _trustButton;
        private System.ComponentModel.Container components;

        public LibraryRepositoryDialog()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Passed to _browser.Initialize in OnLoad; being static readonly, every instance of the
        /// dialog hands the browser the same key.
        /// </summary>
        private static readonly Guid GUID_PERSISTENCYKEY = new Guid("{8F340C70-313E-461c-839C-E3AFBA0E4902}");

        #region Overrides

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            // Removes the handler added in OnLoad so the security manager stops calling into this
            // dialog's browser once the window is gone.
            APEnvironment.SecurityMgr.X509CertificateTrusted -= OnX509CertificateTrusted;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The browser must be initialized before RefillLocations, because selecting a combo
            // entry fires SelectedIndexChanged, which calls _browser.SetRepositoryFilter.
            _browser.Initialize(false, false, GUID_PERSISTENCYKEY, null, null);
            // Running the consistency check first means any corrupt folders are deleted before the
            // locations and libraries are listed.
            CheckRepositoryConsistency();
            RefillLocations();
            // Called explicitly so the buttons get a valid state even if refilling raised no
            // selection change.
            UpdateControlStates();
            // Subscribed last, after the lists are filled; the matching unsubscribe is in
            // OnHandleDestroyed.
            APEnvironment.SecurityMgr.X509CertificateTrusted += OnX509CertificateTrusted;
        }

        #endregion

        #region Event handling methods

        private void OnX509CertificateTrusted(object sender, X509CertificateTrustEventArgs e)
        {
            // Hands the newly trusted certificate to the browser so it can refresh the entries it
            // affects; the trust button's enabled state is recomputed on the next selection
            // change.
            _browser.RaiseChanged(e.TrustedCertificate);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// The repositories are checked when the dialog opens; the corrupt library folders found go
        /// to the message view and are deleted when the prompt says so.
        /// </summary>
        private void CheckRepositoryConsistency()
        {
            IRepositoryConsistencyChecker checker = APEnvironment.ManagedLibraryMgr.GetRepositoryConsistencyChecker();
            // Only messages with Severity.Error count, and their Text becomes one line of the
            // prompt; for example three messages of which one is an error give a one-line list.
            string[] corrupt = checker.CheckConsistencyOfAllRepositories().Where(m => m.Severity == Severity.Error).Select(m => m.Text).ToArray();
            // The prompt defaults to No, so the folders are deleted only on an explicit Yes; the
            // first format argument is a line break and the second is the joined list.
            if (corrupt.Length > 0 && APEnvironment.MessageService.Prompt(string.Format(Strings.DeleteCorruptedLibrariesPrompt, Environment.NewLine, string.Join(Environment.NewLine, corrupt)),
                PromptChoice.YesNo, PromptResult.No) == PromptResult.Yes)
            {
                checker.DeleteCorruptedLibraries();
            }
        }

        /// <summary>
        /// This method is used to refill the location ComboBox.
        /// </summary>
        private void RefillLocations()
        {
            // The selection is saved before Items.Clear drops it, and restored in the finally
            // block if the same object is added again.
            IManagedLibraryRepository selectedRepository = (IManagedLibraryRepository)_locationComboBox.SelectedItem;
            try
            {
                // BeginUpdate stops redrawing while the list is rebuilt; EndUpdate sits in finally
                // so painting resumes even if GetAllRepositories throws.
                _locationComboBox.BeginUpdate();
                _locationComboBox.Items.Clear();

                // copy references to fixed array - otherwise the LibraryManager might be modified when items are
                // added to the combobox (e. g. if a library file is missing or corrupted) - then a "collection changed"
                // exception is thrown:
                IManagedLibraryRepository[] repositories = APEnvironment.ManagedLibraryMgr.GetAllRepositories();
                Debug.Assert(repositories != null);
                foreach (IManagedLibraryRepository repository in repositories)
                {
                    _locationComboBox.Items.Add(repository);
                }

                // The all-libraries pseudo entry is always added last, after the real
                // repositories.
                _locationComboBox.Items.Add(AllManagedLibrariesRepository.Singleton);
            }
            finally
            {
                _locationComboBox.EndUpdate();
                // When nothing was selected before, as on first load, index 0 is chosen; with no
                // real repositories that is the all-libraries entry.
                if (selectedRepository == null && _locationComboBox.Items.Count > 0)
                {
                    selectedRepository = (IManagedLibraryRepository)_locationComboBox.Items[0];
                }

                if (selectedRepository != null)
                {
                    // Setting SelectedItem raises SelectedIndexChanged, which updates the browser
                    // filter and the button states.
                    _locationComboBox.SelectedItem = selectedRepository;
                }
            }
        }

        /// <summary>
        /// This method is used to update the state of the controls.
        /// </summary>
        private void UpdateControlStates()
        {
            IManagedLibraryRepository selectedRepository = this.SelectedRepository;
            IManagedLibrary[] libraries;
            IManagedLibraryRepository[] repositories;
            GetSelectedLibraries(out libraries, out repositories);

            // The all-libraries entry counts as no repository: for example, choosing it disables
            // install and uninstall and clears the path label.
            bool repositorySelected = selectedRepository != null && selectedRepository != AllManagedLibrariesRepository.Singleton;
            // Virtual repositories allow no install, uninstall or export and show no path.
            bool virtualRepositorySelected = repositorySelected && selectedRepository is IVirtualManagedLibraryRepository;
            bool realRepositorySelected = repositorySelected && !virtualRepositorySelected;

            // enabled state of the action buttons:
            _installButton.Enabled = realRepositorySelected;
            // Uninstall needs a real repository and at least one selected library.
            _uninstallButton.Enabled = realRepositorySelected && libraries.Length > 0;

            _exportButton.Enabled = libraries.Length == 1 && !virtualRepositorySelected;
            _detailsButton.Enabled = libraries.Length == 1;
            // The && short-circuit means libraries[0] is read only when exactly one library is
            // selected.
            _trustButton.Enabled = (libraries.Length == 1) && Common.UsesUntrustedSelfSignedCertificate(libraries[0]);
            _dependenciesButton.Enabled = libraries.Length == 1;

            // display path of selected library repository:
            if (repositorySelected && !virtualRepositorySelected)
            {
                // The path is wrapped in parentheses; OnLocationPathLabelPaint draws it with a
                // path ellipsis when it is too long.
                _locationPathLabel.Text = "(" + Common.NormalizePath(selectedRepository.RootFolder) + ")";
            }
            else
            {
                _locationPathLabel.Text = string.Empty;
            }

            if (APEnvironment.ManagedLibraryMgr.LibraryProfileMgr == null)
            {
                // The button is only ever hidden here, never shown again, so it stays hidden for
                // the life of the dialog once the profile manager was missing.
                _libraryProfilesButton.Visible = false;
            }
        }

        /// <summary>
        /// This property is used to set or get the selected library repository.
        /// </summary>
        private IManagedLibraryRepository SelectedRepository
        {
            get
            {
                return (IManagedLibraryRepository)_locationComboBox.SelectedItem;
            }
            set
            {
                // When the assignment leaves no selection, as for null, the first entry is chosen
                // so the combo box never stays empty while it has items.
                _locationComboBox.SelectedItem = value;
                if (_locationComboBox.SelectedItem == null && _locationComboBox.Items.Count > 0)
                {
                    _locationComboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// This method is used to get all selected libraries and their repositories.
        /// </summary>
        private void GetSelectedLibraries(out IManagedLibrary[] libraries, out IManagedLibraryRepository[] repositories)
        {
            // Both arrays run in parallel: repositories[i] is the repository holding libraries[i],
            // as the uninstall loop relies on.
            _browser.GetSelectedLibraries(out libraries, out repositories);
        }

        /// <summary>
        /// This method is used to display details about one library.
        /// </summary>
        private void DisplayDetails()
        {
            IManagedLibrary[] libraries;
            IManagedLibraryRepository[] repositories;
            GetSelectedLibraries(out libraries, out repositories);
            // Holds because the details button is enabled only when exactly one library is
            // selected.
            Debug.Assert(libraries.Length == 1 && repositories.Length == 1);

            ManagedLibraryDetailsDialog dlg = new ManagedLibraryDetailsDialog();
            IManagedLibraryRepository repository = null;

            // check for library profile aliases:
            IManagedLibrary library = APEnvironment.ManagedLibraryMgr.FindLibrary(libraries[0].DisplayName, out repository);
            if (library == null)
            {
                library = libraries[0];
                repository = repositories[0];
            }

            // Guid.Empty is passed as the third argument of Initialize.
            dlg.Initialize(library, repository, Guid.Empty);
            dlg.ShowDialog(this);
        }

        private void TrustCertificate()
        {
            IManagedLibrary[] libraries;
            IManagedLibraryRepository[] repositories;
            GetSelectedLibraries(out libraries, out repositories);
            Debug.Assert(libraries.Length == 1 && repositories.Length == 1);

            IManagedLibrary6 library = libraries[0] as IManagedLibrary6;
            // The certificate is trusted only if the library implements IManagedLibrary6, supports
            // verification, verifies successfully and carries a certificate; in every other case
            // the click does nothing.
            if (library != null && library.SupportsVerification && library.IsVerified() && library.Certificate != null)
            {
                APEnvironment.SecurityMgr.TrustCertificate(library.Certificate);
            }
        }

        /// <summary>
        /// This method is used to display the dependencies of one library.
        /// </summary>
        private void DisplayDependencies()
        {
            IManagedLibrary[] libraries;
            IManagedLibraryRepository[] repositories;
            GetSelectedLibraries(out libraries, out repositories);
            Debug.Assert(libraries.Length == 1 && repositories.Length == 1);
            // A library with no dependencies gets an information message instead of an empty
            // dependencies dialog.
            if (libraries[0].Dependencies.Length > 0)
            {
                ManagedLibraryDependenciesDialog dlg = new ManagedLibraryDependenciesDialog();
                dlg.Initialize(libraries[0]);
                dlg.ShowDialog(this);
            }
            else
            {
                string message = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NoDependencies");
                APEnvironment.Engine.MessageService.Information(message);
            }
        }

        /// <summary>
        /// This method is used to convert and install a library.
        /// </summary>
        /// <param name="repos">The repository to install the converted library to.</param>
        /// <param name="stPath">The original library to convert.</param>
        /// <param name="converterFactoryGuid">The GUID of the converter factory holding the converter.</param>
        /// <returns>The converted library or null if the conversion failed.</returns>
        private IManagedLibrary ConvertAndInstallLibrary(IManagedLibraryRepository repos, string stPath, Guid converterFactoryGuid)
        {
            try
            {
                // The library UI services do the conversion and installation, showing this dialog
                // as owner.
                return ((ILibraryUIServices)LibraryUIServices.Singleton).ConvertAndInstallLibrary(this, repos, stPath, converterFactoryGuid);
            }
            catch (Exception ex)
            {
                // Any exception becomes an error message and a null result, which InstallLibrary
                // treats as nothing installed; an exception with an empty message yields null
                // without any message.
                if (ex.Message != null && ex.Message != String.Empty)
                {
                    APEnvironment.Engine.MessageService.Error(ex.Message);
                }
                return null;
            }
        }
        #endregion

        #region InitializeComponent

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LibraryRepositoryDialog));
            this._browser = new PELTELOR.ElreVia.LibManEditor.BrowserControl.LibraryBrowserControl();
            this._editLocationsButton = new System.Windows.Forms.Button();
            this._locationComboBox = new System.Windows.Forms.ComboBox();
            this._installButton = new System.Windows.Forms.Button();
            this._uninstallButton = new System.Windows.Forms.Button();
            this._locationLabel = new System.Windows.Forms.Label();
            this._detailsButton = new System.Windows.Forms.Button();
            this._divider2 = new System.Windows.Forms.Label();
            this._closeButton = new System.Windows.Forms.Button();
            this._dependenciesButton = new System.Windows.Forms.Button();
            this._divider = new System.Windows.Forms.Label();
            this._locationPathLabel = new System.Windows.Forms.Label();
            this._libraryProfilesButton = new System.Windows.Forms.Button();
            this._findButton = new System.Windows.Forms.Button();
            this._exportButton = new System.Windows.Forms.Button();
            this._trustButton = new System.Windows.Forms.Button();
            System.Windows.Forms.GroupBox groupBox1 = new System.Windows.Forms.GroupBox();
            groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(this._browser);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // _browser
            // 
            resources.ApplyResources(this._browser, "_browser");
            this._browser.Name = "_browser";
            this._browser.SelectionChanged += new System.EventHandler(this._browser_SelectionChanged);
            // 
            // _editLocationsButton
            // 
            resources.ApplyResources(this._editLocationsButton, "_editLocationsButton");
            this._editLocationsButton.Name = "_editLocationsButton";
            this._editLocationsButton.Click += new System.EventHandler(this.OnEditLocationsButtonClick);
            // 
            // _locationComboBox
            // 
            resources.ApplyResources(this._locationComboBox, "_locationComboBox");
            this._locationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._locationComboBox.Name = "_locationComboBox";
            this._locationComboBox.SelectedIndexChanged += new System.EventHandler(this.OnLocationComboBoxSelectedIndexChanged);
            // 
            // _installButton
            // 
            resources.ApplyResources(this._installButton, "_installButton");
            this._installButton.Name = "_installButton";
            this._installButton.Click += new System.EventHandler(this.OnInstallButtonClick);
            // 
            // _uninstallButton
            // 
            resources.ApplyResources(this._uninstallButton, "_uninstallButton");
            this._uninstallButton.Name = "_uninstallButton";
            this._uninstallButton.Click += new System.EventHandler(this.OnUninstallButtonClick);
            // 
            // _locationLabel
            // 
            resources.ApplyResources(this._locationLabel, "_locationLabel");
            this._locationLabel.Name = "_locationLabel";
            // 
            // _detailsButton
            // 
            resources.ApplyResources(this._detailsButton, "_detailsButton");
            this._detailsButton.Name = "_detailsButton";
            this._detailsButton.Click += new System.EventHandler(this.OnDetailsButtonClick);
            // 
            // _divider2
            // 
            resources.ApplyResources(this._divider2, "_divider2");
            this._divider2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._divider2.Name = "_divider2";
            // 
            // _closeButton
            // 
            resources.ApplyResources(this._closeButton, "_closeButton");
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._closeButton.Name = "_closeButton";
            // 
            // _dependenciesButton
            // 
            resources.ApplyResources(this._dependenciesButton, "_dependenciesButton");
            this._dependenciesButton.Name = "_dependenciesButton";
            this._dependenciesButton.Click += new System.EventHandler(this.OnDependenciesButtonClick);
            // 
            // _divider
            // 
            resources.ApplyResources(this._divider, "_divider");
            this._divider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._divider.Name = "_divider";
            // 
            // _locationPathLabel
            // 
            resources.ApplyResources(this._locationPathLabel, "_locationPathLabel");
            this._locationPathLabel.Name = "_locationPathLabel";
            this._locationPathLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.OnLocationPathLabelPaint);
            // 
            // _libraryProfilesButton
            // 
            resources.ApplyResources(this._libraryProfilesButton, "_libraryProfilesButton");
            this._libraryProfilesButton.Name = "_libraryProfilesButton";
            this._libraryProfilesButton.UseVisualStyleBackColor = true;
            this._libraryProfilesButton.Click += new System.EventHandler(this._libraryProfilesButton_Click);
            // 
            // _findButton
            // 
            resources.ApplyResources(this._findButton, "_findButton");
            this._findButton.Name = "_findButton";
            this._findButton.Click += new System.EventHandler(this._findButton_Click);
            //
            // _exportButton
            // 
            resources.ApplyResources(this._exportButton, "_exportButton");
            this._exportButton.Name = "_exportButton";
            this._exportButton.Click += new System.EventHandler(this.OnExportButtonClick);
            //
            // _trustButton
            // 
            resources.ApplyResources(this._trustButton, "_trustButton");
            this._trustButton.Name = "_trustButton";
            this._trustButton.Click += new System.EventHandler(this.OnTrustButtonClick);
            // 
            // LibraryRepositoryDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._closeButton;
            this.Controls.Add(this._trustButton);
            this.Controls.Add(this._exportButton);
            this.Controls.Add(this._findButton);
            this.Controls.Add(this._libraryProfilesButton);
            this.Controls.Add(groupBox1);
            this.Controls.Add(this._locationPathLabel);
            this.Controls.Add(this._divider);
            this.Controls.Add(this._dependenciesButton);
            this.Controls.Add(this._closeButton);
            this.Controls.Add(this._divider2);
            this.Controls.Add(this._detailsButton);
            this.Controls.Add(this._locationLabel);
            this.Controls.Add(this._installButton);
            this.Controls.Add(this._uninstallButton);
            this.Controls.Add(this._locationComboBox);
            this.Controls.Add(this._editLocationsButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LibraryRepositoryDialog";
            this.ShowInTaskbar = false;
            groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Event handling methods

        private void OnLocationComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            IManagedLibraryRepository selectedRepository = (IManagedLibraryRepository)_locationComboBox.SelectedItem;
            if (selectedRepository == null || selectedRepository == AllManagedLibrariesRepository.Singleton)
            {
                // Both null and the all-libraries entry clear the filter, so the browser shows
                // libraries from every repository.
                _browser.SetRepositoryFilter(null);
            }
            else
            {
                _browser.SetRepositoryFilter(selectedRepository);
            }
            UpdateControlStates();
        }

        private void OnInstallButtonClick(object sender, EventArgs e)
        {
            Guid converterFactoryGuid;
            // converterFactoryGuid stays Guid.Empty for a plain install; any other value routes
            // each file through ConvertAndInstallLibrary.
            string[] filenames = SelectLibraryFileHelper.SelectLibrariesToInstall(this, out converterFactoryGuid);
            if (filenames.Length > 0)
            {
                LList<IManagedLibrary> libraries = new LList<IManagedLibrary>();
                LList<IManagedLibraryRepository> repositories = new LList<IManagedLibraryRepository>();

                // Holds because the install button is enabled only for a real repository.
                Debug.Assert(SelectedRepository != null && SelectedRepository != AllManagedLibrariesRepository.Singleton);
                IUndoManager undoMgr = null;
                try
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    // An undo compound action is opened only when a primary project exists and
                    // provides an undo manager; it is closed in the finally block.
                    if (APEnvironment.Engine.Projects.PrimaryProject != null)
                    {
                        undoMgr = APEnvironment.ObjectMgr.GetUndoManager(APEnvironment.Engine.Projects.PrimaryProject.Handle);
                        if (undoMgr != null)
                        {
                            undoMgr.BeginCompoundAction(String.Empty);
                        }
                    }
                    // Opened before the loop and closed in finally, so the compound operation is
                    // ended even if an install throws.
                    APEnvironment.ManagedLibraryMgr.BeginCompoundOperation(SelectedRepository);

                    foreach (string stFileName in filenames)
                    {
                        // Each file has its own try, so one failure is reported as the file name,
                        // a line break and the message, and the loop goes on with the remaining
                        // files.
                        try
                        {
                            InstallLibrary(converterFactoryGuid, libraries, repositories, stFileName);
                        }
                        catch (Exception exception)
                        {
                            string message = String.Format("{0}:\r\n{1}", stFileName, exception.Message);
                            APEnvironment.Engine.MessageService.Error(message);
                        }
                    }
                }
                finally
                {
                    APEnvironment.ManagedLibraryMgr.EndCompoundOperation(SelectedRepository);
                    if (undoMgr != null)
                    {
                        undoMgr.EndCompoundAction();
                    }

                    // Runs in finally, so libraries installed before a failure are still selected
                    // in the browser.
                    _browser.SetSelectedLibraries(libraries.ToArray(), repositories.ToArray(), true);
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }
            }
            // Focus returns to the browser even when the file selection was cancelled.
            _browser.Focus();
        }

        private void InstallLibrary(Guid converterFactoryGuid, LList<IManagedLibrary> libraries, LList<IManagedLibraryRepository> repositories, string stFileName)
        {
            IManagedLibrary library;
            if (converterFactoryGuid == Guid.Empty)
            {
                library = APEnvironment.ManagedLibraryMgr.InstallLibrary(SelectedRepository, stFileName, true);
            }
            else
            {
                library = ConvertAndInstallLibrary(SelectedRepository, stFileName, converterFactoryGuid);
            }

            // A null result, such as a failed conversion, adds nothing, and each added library is
            // paired with its repository so both lists stay parallel.
            if (library != null)
            {
                libraries.Add(library);
                repositories.Add(SelectedRepository);
                var node = _browser.FindNode(library);
                if (node != null)
                {
                    // If the browser already shows a node for this library, its icon is
                    // invalidated so it reflects the new installation.
                    node.InvalidateIcon();
                }
            }
        }

        private void OnUninstallButtonClick(object sender, EventArgs e)
        {
            Debug.Assert(SelectedRepository != null && SelectedRepository != AllManagedLibrariesRepository.Singleton);
            IManagedLibrary[] libraries;
            IManagedLibraryRepository[] repositories;
            _browser.GetSelectedLibraries(out libraries, out repositories);
            Debug.Assert(libraries.Length == repositories.Length);

            // The prompt uses the singular text for one library and the plural text otherwise, and
            // defaults to Yes.
            if (APEnvironment.Engine.MessageService.Prompt(libraries.Length == 1 ? Strings.DeleteLibraryPrompt : Strings.DeleteLibrariesPrompt,
                    PromptChoice.YesNo, PromptResult.Yes) == PromptResult.Yes)
            {
                // repositories has one entry per selected library, so a repository holding several
                // selected libraries gets one Begin per library and the loop after the uninstalls
                // issues the same number of End calls.
                foreach (IManagedLibraryRepository repos in repositories)
                {
                    APEnvironment.ManagedLibraryMgr.BeginCompoundOperation(repos);
                }

                for (int i = 0; i < libraries.Length; ++i)
                {
                    IManagedLibrary library = libraries[i];
                    IManagedLibraryRepository repository = repositories[i];
                    try
                    {
                        // The wait cursor is set for each library and reset in finally, so a
                        // failure never leaves it showing.
                        Cursor = Cursors.WaitCursor;
                        APEnvironment.ManagedLibraryMgr.UninstallLibrary(repository, library);
                    }
                    catch (Exception exception)
                    {
                        string libraryName;
                        // Reading DisplayName can itself throw; in that case the name is empty and
                        // only the exception message is shown.
                        try
                        {
                            libraryName = library.DisplayName;
                        }
                        catch
                        {
                            libraryName = String.Empty;
                        }

                        string message = (libraryName.Length == 0) ? exception.Message : String.Format("{0}:\r\n{1}", libraryName, exception.Message);
                        APEnvironment.Engine.MessageService.Error(message);
                    }
                    finally
                    {
                        Cursor = Cursors.Default;
                    }
                }
                foreach (IManagedLibraryRepository repository in repositories)
                {
                    APEnvironment.ManagedLibraryMgr.EndCompoundOperation(repository);
                }

                // The browser is refreshed only after every compound operation has been ended.
                _browser.Update();
            }
            _browser.Focus();
        }

        private void OnDetailsButtonClick(object sender, EventArgs e)
        {
            DisplayDetails();
        }

        private void OnDependenciesButtonClick(object sender, EventArgs e)
        {
            DisplayDependencies();
        }

        private void OnEditLocationsButtonClick(object sender, EventArgs e)
        {
            // The selection is saved before editing the locations and reassigned through the
            // property, whose setter falls back to the first entry if that repository was removed.
            IManagedLibraryRepository selectedRepository = SelectedRepository;
            EditRepositoryLocationsDialog dlg = new EditRepositoryLocationsDialog();
            dlg.ShowDialog(this);
            RefillLocations();
            // Tells the browser that the set of repositories may have changed after editing.
            _browser.AddedOrRemovedLibraryRepository();
            SelectedRepository = selectedRepository;
        }

        private void _browser_SelectionChanged(object sender, EventArgs e)
        {
            UpdateControlStates();
        }

        private void _libraryProfilesButton_Click(object sender, EventArgs e)
        {
            LibraryProfilesDialog dlg = new LibraryProfilesDialog();
            dlg.ShowDialog(this);
        }

        private void _findButton_Click(object sender, EventArgs e)
        {
            IManagedLibrary[] libs;
            IManagedLibraryRepository[] repos;
            _browser.GetDisplayedLibraries(out libs, out repos);
            // Display names go into a set, so a library shown from several repositories appears
            // only once in the search filter.
            LHashSet<string> libNames = new LHashSet<string>();
            foreach (IManagedLibrary lib in libs)
            {
                libNames.Add(lib.DisplayName);
            }

            FindLibraryDialog2 dlg = new FindLibraryDialog2();
            string[] libFilter = new string[libNames.Count];
            libNames.CopyTo(libFilter);
            dlg.LibraryFilter = libFilter;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                string selectedLib = dlg.SelectedLibrary;
                if (selectedLib != null)
                {
                    IManagedLibraryRepository libRepos;
                    // The chosen name is resolved through the library manager; the browser
                    // selection changes only if both a library and its repository are found.
                    IManagedLibrary lib = APEnvironment.ManagedLibraryMgr.FindLibrary(selectedLib, out libRepos);
                    if (lib != null && libRepos != null)
                    {
                        _browser.SetSelectedLibraries(new IManagedLibrary[] { lib }, new IManagedLibraryRepository[] { libRepos }, true);
                    }
                }
            }
        }

        private void OnLocationPathLabelPaint(object sender, PaintEventArgs e)
        {
            Label label = (Label)sender;
            // The label's background is filled first, because the handler redraws the text itself
            // over the default painting.
            using (SolidBrush brush = new SolidBrush(label.BackColor))
            {
                e.Graphics.FillRectangle(brush, label.ClientRectangle);
            }
            // PathEllipsis shortens a long path in the middle instead of cutting off its end.
            TextRenderer.DrawText(e.Graphics, label.Text, label.Font, label.ClientRectangle, label.ForeColor,
                TextFormatFlags.PathEllipsis);
        }

        private void OnExportButtonClick(object sender, EventArgs e)
        {
            IManagedLibrary[] libraries;
            IManagedLibraryRepository[] repositories;
            GetSelectedLibraries(out libraries, out repositories);
            Debug.Assert(libraries.Length == repositories.Length);
            // Only the first selected library is exported; the export button is enabled only when
            // exactly one is selected.
            IManagedLibrary library = libraries.FirstOrDefault();
            Debug.Assert(library != null);
            LibraryUIServices.Singleton.ExportLibrary(this, library);
        }

        private void OnTrustButtonClick(object sender, EventArgs e)
        {
            TrustCertificate();
        }
        #endregion
    }

    /// <summary>
    /// This class is used as a dummy to display all libraries as an entity and still be able to
    /// distinguish an empty list of libraries from "all libraries".
    /// </summary>
    class AllManagedLibrariesRepository : IManagedLibraryRepository
    {
        /// <summary>
        /// The private constructor leaves Singleton as the only instance, and the dialog detects
        /// the all-libraries entry by comparing against it by reference.
        /// </summary>
        private AllManagedLibrariesRepository()
        { }

        #region IManagedLibraryRepository Members

        public string RootFolder
        {
            // Returns null and ignores assignments; the dialog never reads it because this entry
            // does not count as a selected repository.
            get { return null; }
            set { }
        }

        public bool Editable
        {
            get { return false; }
        }

        public bool IsSystemRepository
        {
            get { return false; }
        }

        public string Name
        {
            get { return null; }
            set { }
        }

        public bool CheckConsistency(out string[] messages)
        {
            // Reports a consistent repository with a null message array rather than an empty one.
            messages = null;
            return true;
        }

        public event ManagedLibraryEventHandler Installed;
        public event ManagedLibraryEventHandler Uninstalled;
        #endregion

        public override string ToString()
        {
            // Supplies the text shown for this entry in the location combo box.
            return Strings.AllManagedLibrariesRepositoryText;
        }

        protected virtual void OnInstalled(ManagedLibraryEventArgs e)
        {
            // Raises the event only when a handler is attached, avoiding a call on a null
            // delegate.
            if (Installed != null)
            {
                Installed(this, e);
            }
        }

        protected virtual void OnUninstalled(ManagedLibraryEventArgs e)
        {
            // Same null check as OnInstalled, for the uninstall event.
            if (Uninstalled != null)
            {
                Uninstalled(this, e);
            }
        }

        /// <summary>
        /// The one shared instance, created when the class is first used and added as the last
        /// entry of the location list.
        /// </summary>
        public static IManagedLibraryRepository Singleton = new AllManagedLibrariesRepository();
    }
}
