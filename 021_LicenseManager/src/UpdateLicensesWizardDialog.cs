/*
 * Runs a modal wizard that can do one of three things. It can activate licenses online from a
 * ticket ID, write a request file for a chosen vendor firm code, or install an update file into a
 * chosen license container. Initialize must run before the form loads, because OnLoad fills the
 * server, vendor and container lists from the dictionary it stores. The page sequence is
 * recomputed from the checked radio button, the open ticket licenses held in _licenseToId and any
 * repository result. OnNextClick, OnBackClick and OnFinishClick cancel the base navigation and
 * drive pages and actions themselves, sharing state through fields such as _container,
 * _ticketInformation and _allLicenseActivationContexts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.LicenseManagement;
using PELTELOR.ElreVia.ControlsContrib.Controls;
using PELTELOR.ElreVia.ControlsContrib.Forms;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.CodeMeter;
using PELTELOR.ElreVia.CodeMeter.Communication554;
using ILicenseInfo = PELTELOR.ElreVia.LicenseManagement.ILicenseInfo;

namespace LicenseManager
{
    /// <summary>
    /// Wizard dialog whose page route is built at runtime by CalculateVisibleWizardPages rather
    /// than by the fixed designer order; the attribute ties it to an online help topic.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_installing_license.htm")]
    public class UpdateLicensesWizardDialog : WizardDialog
    {
        #region Fields

        /// <summary>
        /// Fallback server URL that stays empty unless Initialize receives a non-empty value;
        /// OnLoad offers it under the name "Default" only when no installed license supplies an
        /// activation URL.
        /// </summary>
        private string _stDefaultLicenseServer = string.Empty;
        /// <summary>
        /// URL used for the last ticket lookup on the activation page; the selection page and the
        /// repository branch reuse it for their activation calls.
        /// </summary>
        private string _stUrl = string.Empty;
        /// <summary>
        /// Containers mapped to their installed licenses, supplied by Initialize; it feeds the
        /// server, vendor and container lists, AvailableFirmCodes and the candidates in
        /// PreSelectContainer.
        /// </summary>
        private IDictionary<ILicenseContainer3, IEnumerable<ILicenseInfo>> _containerToLicenses;
        /// <summary>
        /// Container of whichever of the three container combo boxes changed selection last, since
        /// they share one handler; null when the selected item's container is not an
        /// ILicenseContainer3.
        /// </summary>
        private ILicenseContainer3 _container;
        /// <summary>
        /// Neighbours of the current page in the visible route, set by UpdatePageSequence; a null
        /// value at either end also disables Back or Next.
        /// </summary>
        private WizardPage _previousPage;
        private WizardPage _nextPage;
        /// <summary>
        /// Extra firm codes merged into every AvailableFirmCodes result.
        /// </summary>
        private IEnumerable<UInt32> _defaultFirmcodes;
        /// <summary>
        /// Maps each activatable license name of the current ticket to a ticket license ID; its
        /// count decides whether the select licenses page is part of the route.
        /// </summary>
        private LDictionary<string, UInt32> _licenseToId;
        /// <summary>
        /// Raised while the list view is refilled or a page is switched, so OnLvLicensesItemChecked
        /// does not recompute the page sequence in between.
        /// </summary>
        private bool _bDuringRefill;
        /// <summary>
        /// Selection returned by the license repository; while set, the select licenses page is
        /// left out and OnNextClick activates this selection directly.
        /// </summary>
        private ILicenseRepositoryResult _repositoryResult;
        /// <summary>
        /// Activation contexts built per licensing system from the ticket; the same object can be
        /// added more than once, so users of the list apply Distinct first.
        /// </summary>
        private LList<ILicenseActivationContext> _allLicenseActivationContexts;
        /// <summary>
        /// Reset on each ticket lookup and set when any activatable license carries an extended
        /// identification; on the select licenses page it chooses the branch that gathers unchecked
        /// license IDs.
        /// </summary>
        private bool _bMixedTicket;
        /// <summary>
        /// False when the ticket has no open license, which keeps Next disabled through
        /// SetEnableNext even if the placeholder row is checked.
        /// </summary>
        private bool _bOpenLicensesAvailable;
        /// <summary>
        /// Its Container and Target values decide which firm code TryToPickSingleFirmCodeToUse
        /// prefers.
        /// </summary>
        private ILicenseContext _context;
        /// <summary>
        /// Ticket information from the last activation-page lookup, reused on the selection page
        /// for firm code choice and the CmActId mapping.
        /// </summary>
        private ITicketInformation _ticketInformation;
        /// <summary>
        /// Makes PreSelectContainer initialise the communication manager only once, using the URL
        /// that is valid at that moment.
        /// </summary>
        private bool _communicationManagerInitialized;

        private System.ComponentModel.IContainer components;
        private WizardPage _whatToDoPage;
        private System.Windows.Forms.RadioButton _activateLicenseRadioButton;
        private System.Windows.Forms.RadioButton _requestLicenseRadioButton;
        private System.Windows.Forms.RadioButton _installLicenseRadioButton;
        private WizardPage _activationPage;
        private System.Windows.Forms.MaskedTextBox _ticketIdTextBox;
        private System.Windows.Forms.ComboBox _licenseServerComboBox;
        private WizardPage _requestPage;
        private System.Windows.Forms.ComboBox _vendorComboBox;
        private System.Windows.Forms.Button _contextFileButton;
        private System.Windows.Forms.TextBox _contextFileTextBox;
        private WizardPage _installationPage;
        private System.Windows.Forms.Button _installLicenseButton;
        private System.Windows.Forms.TextBox _installLicenseTextBox;
        private WizardPage _activationFinishPage;
        private System.Windows.Forms.SaveFileDialog _saveRequestFileDialog;
        private System.Windows.Forms.OpenFileDialog _installLicenseFileDialog;
        private WizardPage _selectLicensesPage;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ListView _lvLicenses;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Button _btnSelectFromRep;
        private System.Windows.Forms.Label _lbSelectedLicenses;
        private System.Windows.Forms.Label _lbContainer;
        private System.Windows.Forms.ComboBox _cbContainer;
        private System.Windows.Forms.ComboBox _cbContainer2;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.ComboBox _cbContainer3;
        private System.Windows.Forms.Label label14;

        #endregion

        #region Constructors

        public UpdateLicensesWizardDialog()
		{
			// Windows Form-Designer Unterstützung
			InitializeComponent();
		}

        #endregion

        #region Methods

        /// <summary>
        /// Stores the data that OnLoad and the activation code read, so it must be called before
        /// the form is shown. A null dictionary throws ArgumentNullException, and a null or empty
        /// server string keeps the empty default.
        /// </summary>
        public void Initialize(
            IDictionary<ILicenseContainer3, IEnumerable<ILicenseInfo>> containerToLicenses,
            string stDefaultLicenseServer,
            IEnumerable<uint> defaultFirmCodes,
            ILicenseContext context
            )
        {
            _containerToLicenses = containerToLicenses ?? throw new ArgumentNullException(nameof(containerToLicenses));
            if (!string.IsNullOrEmpty(stDefaultLicenseServer))
            {
                _stDefaultLicenseServer = stDefaultLicenseServer;
            }
            _defaultFirmcodes = defaultFirmCodes;
            _context = context;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The designer leaves page index 1 selected; the initial call switches to the first
            // visible page, and OnWizardPageEnter is invoked directly so focus and button states
            // apply to it.
            UpdatePageSequence(true);
            OnWizardPageEnter(wizardControl.WizardPages[wizardControl.SelectedIndex], wizardControl);
            this.Activate();

            // Collects one activation URL per company, keeping the first non-empty one seen; for
            // example, two licenses of one company with URLs U1 and then U2 yield only U1.
            Dictionary<string, string> dicStrToUrl = new Dictionary<string, string>();

            if (_containerToLicenses != null)
            {
                foreach (IEnumerable<ILicenseInfo> licenses in _containerToLicenses.Values)
                {
                    foreach (ILicenseInfo licenseInfo in licenses)
                    {
                        if (!dicStrToUrl.ContainsKey(licenseInfo.Company) && !string.IsNullOrEmpty(licenseInfo.ActivationUrl))
                        {
                            dicStrToUrl[licenseInfo.Company] = licenseInfo.ActivationUrl;
                        }
                    }
                }
            }

            if (dicStrToUrl.Count == 0 && !string.IsNullOrEmpty(_stDefaultLicenseServer))
            {
                dicStrToUrl["Default"] = _stDefaultLicenseServer;
            }

            // The server combo box is sorted, so index 0 is the alphabetically first server name,
            // not the first one collected; selecting it raises
            // OnLicenseServerComboBoxSelectedIndexChanged and with it PreSelectContainer.
            foreach (KeyValuePair<string, string> licenseServer in dicStrToUrl)
            {
                _licenseServerComboBox.Items.Add(new LicenseServer(licenseServer.Key, licenseServer.Value));
            }
            if (_licenseServerComboBox.Items.Count > 0)
            {
                _licenseServerComboBox.SelectedIndex = 0;
            }

            // Vendors are keyed by the company name joined with the firm code's text, so each pair
            // appears once and carries the activation mail of the first license seen for it.
            Dictionary<string, Tuple<string, UInt32, string>> dicVendors = new Dictionary<string, Tuple<string,UInt32, string>>();

            if (_containerToLicenses != null)
            {
                foreach (IEnumerable<ILicenseInfo> licenses in _containerToLicenses.Values)
                {
                    foreach (ILicenseInfo licenseInfo in licenses)
                    {
                        string stKeyCombination = licenseInfo.Company + licenseInfo.FirmCode.ToString();

                        if (!dicVendors.ContainsKey(stKeyCombination))
                        {
                            dicVendors[stKeyCombination] = new Tuple<string, UInt32, string>(licenseInfo.Company, licenseInfo.FirmCode, licenseInfo.ActivationMail);
                        }
                    }
                }
            }

            foreach (Tuple<string, UInt32, string> company in dicVendors.Values)
            {
                _vendorComboBox.Items.Add(new SoftwareVendor(company.Item1, company.Item2, company.Item3));
            }
            // The vendor combo box is sorted as well, so the first entry is chosen alphabetically.
            if (_vendorComboBox.Items.Count > 0)
            {
                _vendorComboBox.SelectedIndex = 0;
            }

            // Only containers that can update licenses are offered, and one ContainerItem instance
            // is shared by all three combo boxes.
            if (_containerToLicenses != null)
            {
                foreach (var container in _containerToLicenses.Keys.Where(container => container.CanUpdateLicenses))
                {
                    ContainerItem item = new ContainerItem(container);
                    _cbContainer.Items.Add(item);
                    _cbContainer2.Items.Add(item);
                    _cbContainer3.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Accepts exactly 29 characters: five groups of five letters or digits, separated by
        /// hyphens at positions 5, 11, 17 and 23, such as "AAAAA-11111-BBBBB-22222-CCCCC".
        /// char.IsLetterOrDigit also accepts non-ASCII letters and digits, and no server is
        /// contacted here.
        /// </summary>
        private bool IsValidTicket(string stTicketId)
        {
            // Pattern validation
            Boolean patternValidation = stTicketId.Length == 29
                                        && char.IsLetterOrDigit(stTicketId[0])
                                        && char.IsLetterOrDigit(stTicketId[1])
                                        && char.IsLetterOrDigit(stTicketId[2])
                                        && char.IsLetterOrDigit(stTicketId[3])
                                        && char.IsLetterOrDigit(stTicketId[4])
                                        && stTicketId[5] == '-'
                                        && char.IsLetterOrDigit(stTicketId[6])
                                        && char.IsLetterOrDigit(stTicketId[7])
                                        && char.IsLetterOrDigit(stTicketId[8])
                                        && char.IsLetterOrDigit(stTicketId[9])
                                        && char.IsLetterOrDigit(stTicketId[10])
                                        && stTicketId[11] == '-'
                                        && char.IsLetterOrDigit(stTicketId[12])
                                        && char.IsLetterOrDigit(stTicketId[13])
                                        && char.IsLetterOrDigit(stTicketId[14])
                                        && char.IsLetterOrDigit(stTicketId[15])
                                        && char.IsLetterOrDigit(stTicketId[16])
                                        && stTicketId[17] == '-'
                                        && char.IsLetterOrDigit(stTicketId[18])
                                        && char.IsLetterOrDigit(stTicketId[19])
                                        && char.IsLetterOrDigit(stTicketId[20])
                                        && char.IsLetterOrDigit(stTicketId[21])
                                        && char.IsLetterOrDigit(stTicketId[22])
                                        && stTicketId[23] == '-'
                                        && char.IsLetterOrDigit(stTicketId[24])
                                        && char.IsLetterOrDigit(stTicketId[25])
                                        && char.IsLetterOrDigit(stTicketId[26])
                                        && char.IsLetterOrDigit(stTicketId[27])
                                        && char.IsLetterOrDigit(stTicketId[28]);

            return patternValidation;
        }

        protected override void OnNextClick(object sender, CancelEventArgs e)
        {
            // Base navigation is cancelled up front, so every path either returns to stay on the
            // current page or reaches SelectPage(_nextPage) at the end.
            e.Cancel = true;
            string stErrorMessage = string.Empty;

			WizardPage selectedWizardPage = GetSelectedPage();

            // Hauptseite fuer die Aktivierung eines Tickets
            if (selectedWizardPage == _activationPage)
            {
                // Das BOOL-Flag bestimmt darueber, wie im Fall eines gemischten TicketServers verfahren wird
                _bMixedTicket = false;

                // A fresh list per lookup keeps contexts from an earlier ticket from being
                // activated again.
                _allLicenseActivationContexts = new LList<ILicenseActivationContext>();
                // Ticket-Id einlesen
                string stTicketId = _ticketIdTextBox.Text;
                if (!IsValidTicket(stTicketId))
                {
                    APEnvironment.MessageService.Error(Properties.Resources.InvalidTicketId, "InvalidTicketId");
                    _ticketIdTextBox.Focus();
                    return;
                }

                if (_cbContainer.SelectedItem == null)
                {
                    APEnvironment.MessageService.Error(Strings.NoContainerSelected, "NoContainer");
                    _cbContainer.Focus();
                    return;
                }

                // ValidateUrl reports an empty or malformed URL to the user itself and then
                // returns an empty string.
                string stUrl = ValidateUrl();

                try
                {
                    _stUrl = stUrl;
                    // Every lookup re-initialises the communication manager with the chosen URL
                    // before asking for the ticket information.
                    CodeMeterWebCommunicationManager554.Initialize(_stUrl);

                    // Ticket-Informationen vom Lizenzserver holen
                    _licenseToId = new LDictionary<string, uint>();
                    _lvLicenses.Items.Clear(); // necessary if this method is called again
                    this.Cursor = Cursors.WaitCursor;

                    // totalLicenses counts every ticket license per name and usedLicenses counts
                    // those that can no longer be activated; their difference is the open count
                    // shown in the list.
                    Dictionary<string, int> totalLicenses = new Dictionary<string, int>();
                    Dictionary<string, int> usedLicenses = new Dictionary<string, int>();

                    _ticketInformation = CodeMeterWebCommunicationManager554.GetTicketInformation(stTicketId);

                    // A null ticket, or one with TempBlocked set, adds nothing and leaves
                    // _licenseToId empty, so the recomputed route moves straight to the finish
                    // page.
                    if (_ticketInformation != null && !_ticketInformation.TempBlocked)
                    {
                        // Jede ueber dieses Ticket verfuegbare Lizenz muss nun uberprueft werden...
                        foreach (ITicketLicense ticketLicense in _ticketInformation.TicketLicenses)
                        {
                            string licenseName = ticketLicense.Name;

                            if (totalLicenses.ContainsKey(licenseName))
                            {
                                int i = totalLicenses[licenseName];
                                i++;
                                totalLicenses[licenseName] = i;
                            }
                            else
                            {
                                totalLicenses.Add(licenseName, 1);
                            }

                            // A URL carried by the ticket license overrides the chosen server for
                            // that license's contexts.
                            string stCurrentUrl = stUrl;

                            // Wir nehmen erst einmal die ermittelte URL aus dem TicketServer (kann fuer den aelteren TicketServer durchaus passieren)
                            if (ticketLicense.Url != null)
                            {
                                stCurrentUrl = ticketLicense.Url;
                            }

                            // Nur noch nicht aktivierte Lizenzen werden fuer die Liste zugelassen (TicketServer-ITicketContainer: CanBeActivated = false)
                            if (ticketLicense.CanBeActivated)
                            {
                                // A later activatable license with the same name overwrites this
                                // entry, so only one ID per name is kept.
                                _licenseToId[licenseName] = ticketLicense.TicketLicenseId2;

                                foreach (ILicensingSystem licensingSystem in ticketLicense.LicensingSystems)
                                {
                                    // Fuer den TicketServer muss fuer dieselbe ID kein neuer Kontext (Context) geschaffen werden.
                                    // Wir verwenden den letzten passenden, falls es schon einen gibt.
                                    // (= selbige TicketId, Firmcode, ActivationUrl)
                                    // Weiteres zur Verdeutlichung:
                                    // doppelte Kontexte mit selber Url und TicketId, aber abweichendem Firmcode
                                    // werden als oeffner der Datei bereits so abgewiesen.
                                    // doppelte Kontexte mit selber Url und Firmcode aber abweichender TicketId
                                    // muessen gegen den TicketServer abgewiesen werden, wuerden aber lokal komplett durchgehen.
                                    LicenseActivationContext licenseActivationContext =
                                        _allLicenseActivationContexts.FirstOrDefault(p => p.FirmCode == licensingSystem.FirmCode && p.TicketId == stTicketId) as LicenseActivationContext;

                                    // Checks below are related to changes in TicketServer 5.54 (more specifically Communication API 5.54). TicketServers before 5.54 are still supported
                                    if (licenseActivationContext == null)
                                    {
                                        // Avoid giving an empty list in case there is only one activation scheme. This will also work for any other CmAct that is used 
                                        // and not registered in this CmD (e.g. for a master license it can be the case that it is not registered in this CmD)
                                        if (licensingSystem.ActivationSchemes.Count == 1)
                                        {
                                            // With a single activation scheme its CmActId is
                                            // passed into the new context; the extended
                                            // identification, when present, replaces the typed
                                            // ticket ID as the context's ticket.
                                            if (ticketLicense.TicketIdentificationExt != null)
                                            {
                                                licenseActivationContext = new LicenseActivationContext(stCurrentUrl, ticketLicense.TicketIdentificationExt, licensingSystem.FirmCode,
                                                    licensingSystem.ActivationSchemes[0].CmActId);
                                            }
                                            else
                                            {
                                                licenseActivationContext = new LicenseActivationContext(stCurrentUrl, stTicketId, licensingSystem.FirmCode,
                                                    licensingSystem.ActivationSchemes[0].CmActId);
                                            }
                                        }
                                        else
                                        {
                                            // With several activation schemes the context gets an
                                            // empty CmActId, again preferring the extended
                                            // identification over the typed ticket ID.
                                            if (ticketLicense.TicketIdentificationExt != null)
                                            {
                                                // Put CmActId to default value in case there are multiple activations schemes
                                                licenseActivationContext = new LicenseActivationContext(stCurrentUrl, ticketLicense.TicketIdentificationExt, licensingSystem.FirmCode, string.Empty);
                                            }
                                            else
                                            {
                                                // Put CmActId to default value in case there are multiple activations schemes
                                                licenseActivationContext = new LicenseActivationContext(stCurrentUrl, stTicketId, licensingSystem.FirmCode, string.Empty);
                                            }
                                        }
                                    }

                                    // Here LicenseActivationContext might be recently created or already existing 
                                    if (ticketLicense.TicketIdentificationExt != null)
                                    {
                                        // For these versions the identificaton shall be checked
                                        string[] identificationParts = ticketLicense.TicketIdentificationExt.Split('|');
                                        // The extended identification is split at '|'. The part
                                        // after the first bar is parsed as a license ID and added
                                        // to the context's list once, and the part before it
                                        // becomes the context's ticket ID; "X|42" gives ticket "X"
                                        // and ID 42. A non-numeric second part throws
                                        // FormatException, which the outer catch shows.
                                        if (identificationParts.Count() > 1)
                                        {
                                            uint newLicenseId = UInt32.Parse(identificationParts[1]);

                                            if (licenseActivationContext.LicenseIds == null)
                                            {
                                                // Create a new list with TicketLicenseId as an element in it
                                                licenseActivationContext.InternalList = new LList<uint>() { newLicenseId };
                                            }
                                            else
                                            {
                                                // Add the new TicketLicenseId to the existing list of licenseIds
                                                if (!licenseActivationContext.LicenseIds2.Contains(newLicenseId))
                                                {
                                                    licenseActivationContext.InternalList.Add(newLicenseId);
                                                }
                                            }
                                        }

                                        licenseActivationContext.TicketId = identificationParts[0];
                                        // Any extended identification marks the whole ticket as
                                        // mixed.
                                        _bMixedTicket = true;
                                    }
                                    else
                                    {
                                        // Without an extended identification the ticket license ID
                                        // itself is added, once per context.
                                        if (licenseActivationContext.LicenseIds2 == null)
                                        {
                                            licenseActivationContext.InternalList = new LList<uint>() { ticketLicense.TicketLicenseId2 };
                                        }
                                        else
                                        {
                                            // Add the new TicketLicenseId to the existing list of licenseIds
                                            if (!licenseActivationContext.LicenseIds2.Contains(ticketLicense.TicketLicenseId2))
                                            {
                                                licenseActivationContext.InternalList.Add(ticketLicense.TicketLicenseId2);
                                            }
                                        }
                                    }

                                    // Add the new license activation context in both cases to export it later on
                                    if (licenseActivationContext != null)
                                    {
                                        // A reused context is added again, so the list can hold
                                        // the same object several times; the Distinct calls
                                        // further down drop those repeats.
                                        _allLicenseActivationContexts.Add(licenseActivationContext);
                                    }
                                }
                            }
                            else
                            {
                                // Licenses that can no longer be activated only raise the used
                                // count for their name.
                                if (usedLicenses.ContainsKey(licenseName))
                                {
                                    int i = usedLicenses[licenseName];
                                    ++i;
                                    usedLicenses[licenseName] = i;
                                }
                                else
                                {
                                    usedLicenses.Add(licenseName, 1);
                                }
                            }
                        }
                        
                        // Only one license: activate it directly
                        if (totalLicenses.Count == 1)
                        {
                            // Renewal support only applies when there is one license pertaining
                            IList<uint> licIds = this.GetRelevantLicenseIdForSubscriptionRenewal(_ticketInformation.TicketLicenses, totalLicenses, _licenseToId);
                            // A ticket with a single license name is activated at once, without
                            // the selection page. The renewal lookup throws when nothing is left
                            // to activate, and a false activation result returns and keeps the
                            // user on this page.
                            var availableFirmCodes = AvailableFirmCodes;
                            HashSet<UInt32> firmCodeToPass = TryToPickSingleFirmCodeToUse(availableFirmCodes, _ticketInformation, out var alternativeFirmCodeToPass);

                            if (!this.TryToPerformActivation(stTicketId, stUrl, licIds, firmCodeToPass, alternativeFirmCodeToPass, _ticketInformation.CmActIdToFirmCodes))
                            {
                                return;
                            }
                        }
                        else
                        {
                            // Check if the licenses have been exhausted already - we can not activate the same license twice
                            _bDuringRefill = true;
                            // Each row lists the name and the open, used and total counts; a total
                            // of 3 with 1 used gives 2, 1 and 3. Names with no open license are
                            // left out.
                            foreach (var pair1 in totalLicenses)
                            {
                                ListViewItem item = new ListViewItem(pair1.Key);
                                int i1 = 0;
                                int i2 = 0;
                                if (usedLicenses.ContainsKey(pair1.Key))
                                {
                                    i1 = usedLicenses[pair1.Key];
                                }
                                i2 = pair1.Value - i1;
                                if (i2 != 0)
                                {
                                    _lvLicenses.Items.Add(item);
                                    item.SubItems.Add(i2.ToString());
                                    item.SubItems.Add(i1.ToString());
                                    item.SubItems.Add(pair1.Value.ToString());
                                }
                            }

                            // When every name is exhausted, a placeholder row is shown and
                            // _bOpenLicensesAvailable stays false, which keeps Next disabled.
                            if (_lvLicenses.Items.Count == 0)
                            {
                                _lvLicenses.Items.Add(new ListViewItem(Properties.Resources.NoOpenLicenseFound));
                                _bOpenLicensesAvailable = false;
                            }
                            else
                            {
                                _bOpenLicensesAvailable = true;
                            }

                            // Always release duplicates 
                            // Only selected licenses will be used in the further logic
                            _allLicenseActivationContexts = _allLicenseActivationContexts.Distinct().ToLList();
                            _bDuringRefill = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed lookup or activation restores the cursor, shows the message and
                    // stays on the activation page.
                    this.Cursor = Cursors.Default;
                    APEnvironment.MessageService.Error(ex.Message, "ExceptionOnOnNextClick");
                    return;
                }

                // Aktivierung der gewaehlten Lizenzen, die ueber das Ticket verfuegbar sind
                if (_repositoryResult != null)
                {
                    // With a repository result the chosen licenses are activated here, because the
                    // selection page is not part of the route in that case.
                    try
                    {
                        // Wir muessen die Air Gap Activation auf 2 verschiedene Arten verarbeiten, je nachdem,
                        // ob im ELREVIA Repository 1 oder mehrere Lizenzen fuer ein Ticket ausgewaehlt wurden.
                        if (_repositoryResult.MixedTicket)
                        {
                            // ActivateMixedTicket receives the distinct contexts and the IDs left
                            // unselected in the repository; otherwise Activate receives the
                            // repository's ticket, firm codes and selected IDs, together with the
                            // URL used for the lookup.
                            _container.ActivateMixedTicket(_allLicenseActivationContexts.Distinct(), _repositoryResult.UnselectedLicenseIds);
                        }
                        else
                        {
                            _container.Activate(_stUrl, _repositoryResult.TicketId, new HashSet<UInt32>(_repositoryResult.FirmCodes), _repositoryResult.SelectedLicenseIds);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Cursor = Cursors.Default;
                        stErrorMessage = ex.Message;
                    }
                }

                // Errors from the repository branch are shown, but the wizard still moves on to
                // the next page.
                if (!string.IsNullOrEmpty(stErrorMessage))
                {
                    APEnvironment.MessageService.Error(stErrorMessage, "ErrorOnOnNextClickWithActivationPage");
                }
                this.Cursor = Cursors.Default;
            }

            // Aktivierung des Tickets
            else if (selectedWizardPage == _selectLicensesPage)
            {
                // Checked rows are mapped back to ticket license IDs through their name text in
                // _licenseToId; the placeholder row has no entry and is skipped.
                this.Cursor = Cursors.WaitCursor;
                // Werden zum Aktivieren ausgewahlt?
                if (_lvLicenses.CheckedItems.Count > 0)
                {
                    List<UInt32> licIds = null;
                    // For a mixed ticket the IDs of the unchecked rows are collected instead.
                    if (_bMixedTicket)
                    {
                        licIds = new List<uint>();
                        foreach (ListViewItem lvi in _lvLicenses.Items)
                        {
                            if (!lvi.Checked)
                            {
                                if (_licenseToId.TryGetValue(lvi.Text, out var licenseId))
                                {
                                    licIds.Add(licenseId);
                                }
                            }
                        }
                    }
                    else
                    {
                        LList<uint> ids = new LList<uint>();
                        foreach (ListViewItem lvi in _lvLicenses.CheckedItems)
                        {
                            if (_licenseToId.TryGetValue(lvi.Text, out var licenseId))
                            {
                                ids.Add(licenseId);
                            }
                        }

                        string stTicketId = _ticketIdTextBox.Text;
                        stErrorMessage = string.Empty;

                        try
                        {
                            // Firm codes are picked the same way as on the single-license path of
                            // the activation page.
                            var availableFirmCodes = AvailableFirmCodes;
                            HashSet<UInt32> firmCodeToPass = TryToPickSingleFirmCodeToUse(availableFirmCodes, _ticketInformation, out var alternativeFirmCodeToPass);

                            // If given from activation page this will be the updated data
                            if (_ticketInformation == null)
                            {
                                // Without stored ticket information, all available firm codes are
                                // used and the information is fetched again for its CmActId
                                // mapping.
                                firmCodeToPass = availableFirmCodes;
                                _ticketInformation = CodeMeterWebCommunicationManager554.GetTicketInformation(stTicketId);
                            }

                            var bResult = _container.Activate(_stUrl, stTicketId, firmCodeToPass, ids, _ticketInformation.CmActIdToFirmCodes);
                        }
                        catch (Exception ex)
                        {
                            stErrorMessage = ex.Message;
                        }
                    }
                    // Errors keep the user on the selection page and move focus to the server
                    // combo box.
                    this.Cursor = Cursors.Default;
                    if (!string.IsNullOrEmpty(stErrorMessage))
                    {
                        APEnvironment.MessageService.Error(stErrorMessage, "ErrorOnOnNextClickWithSelectLicensesPage");
                        _licenseServerComboBox.Focus();
                        return;
                    }
                }
                else
                {
                    // With nothing checked the page stays, and the user is asked for at least one
                    // license.
                    APEnvironment.MessageService.Error(Properties.Resources.SelectAtLeastOneLicense, "SelectAtLeastOneLicense");
                    _lvLicenses.Focus();
                    return;
                }
            }
            else if (_nextPage == _requestPage)
            {
                // Moving to the request page preselects the first container, which goes through
                // OnContainerComboboxSelectedIndexChanged to set _container and the default
                // request file path. The installation page does the same with the third combo box,
                // though the event fires only when the index actually changes.
                if (_cbContainer2.Items.Count > 0)
                {
                    _cbContainer2.SelectedIndex = 0;
                }
            }
            else if (_nextPage == _installationPage)
            {
                if (_cbContainer3.Items.Count > 0)
                {
                    _cbContainer3.SelectedIndex = 0;
                }
            }
            // The route is recomputed after the ticket fields above have changed, so _nextPage
            // reflects whether the selection page is needed; a ticket with two open license names
            // makes that page the next one.
            UpdatePageSequence(false);
            SelectPage(_nextPage);
            e.Cancel = true;
			// After the activation page, Next is enabled only when a row is checked and open
			// licenses exist, replacing the plain enable set by UpdatePageSequence.
			if(selectedWizardPage == _activationPage)
				SetEnableNext();
        }

        /// <summary>
        /// Takes the selected server's URL, or the typed combo box text when nothing is selected,
        /// and trims it. An empty value, or one that System.Uri rejects, is reported to the user,
        /// moves focus to the server box and returns an empty string.
        /// </summary>
        private string ValidateUrl()
        {
            LicenseServer licenseServer = _licenseServerComboBox.SelectedItem as LicenseServer;
            string stUrl;
            if (licenseServer != null)
            {
                stUrl = licenseServer.Url;
            }
            else
            {
                stUrl = _licenseServerComboBox.Text;
            }
            stUrl = stUrl?.Trim();
            if (string.IsNullOrEmpty(stUrl))
            {
                APEnvironment.MessageService.Error(Properties.Resources.LicenseServerRequired, "LicenseServerRequired");
                _licenseServerComboBox.Focus();
                return string.Empty;
            }

            try
            {
                new Uri(stUrl);
            }
            catch (Exception e)
            {
                APEnvironment.MessageService.Error(e.Message, "ExceptionOnOnNextClickCreateUri");
                _licenseServerComboBox.Focus();
                return string.Empty;
            }

            return stUrl;
        }

        /// <summary>
        /// Without an alternative firm code set, the activation runs once and any exception
        /// propagates. Otherwise, an exception from the first set triggers one retry with the
        /// alternative set, and if that also throws, the first exception is rethrown. A false
        /// result never triggers the retry; only exceptions do.
        /// </summary>
        private bool TryToPerformActivation(
            string stTicketId,
            string url,
            IList<uint> licIds,
            HashSet<UInt32> pickedCode,
            HashSet<UInt32> alternativelyPickedCode,
            IDictionary<string, IEnumerable<uint>> cmActIdToFirmCodes)
        {
            if (alternativelyPickedCode == null)
            {
                return DoPerformActivation(stTicketId, url, licIds, pickedCode, cmActIdToFirmCodes);
            }

            try
            {
                return DoPerformActivation(stTicketId, url, licIds, pickedCode, cmActIdToFirmCodes);
            }
            catch (Exception ex)
            {
                try
                {
                    return DoPerformActivation(stTicketId, url, licIds, alternativelyPickedCode, cmActIdToFirmCodes);
                }
                catch
                {
                    // Rethrows initial exception
                    throw ex;
                }
            }
        }

        /// <summary>
        /// With license IDs, activation goes through the container together with the CmActId
        /// mapping; without them, the legacy path activates by ticket and firm codes alone and
        /// reports its own errors.
        /// </summary>
        private bool DoPerformActivation(
            string stTicketId,
            string url,
            IList<uint> licIds,
            HashSet<UInt32> code,
            IDictionary<string, IEnumerable<uint>> cmActIdToFirmCodes)
        {
            bool success = false;
            if (licIds != null)
            {
                success = _container.Activate(
                    url,
                    stTicketId,
                    code,
                    licIds,
                    cmActIdToFirmCodes);
            }
            else
            {
                success = PerformLegacyLicenseActivation(stTicketId, url, code);
            }
            return success;
        }

        /// <summary>
        /// Throws when the ticket has no activatable license. For a single-name ticket it returns
        /// the ID of the first ticket license that has no activation list or at least one undated
        /// activation, and throws if none qualifies. With licenses A (all activations dated) and B
        /// (one undated), it returns B's ID; other inputs return null.
        /// </summary>
        private IList<UInt32> GetRelevantLicenseIdForSubscriptionRenewal(IList<ITicketLicense> ticketLicenses, IDictionary<string, int> totalLicenses, IDictionary<string, UInt32> licenseToId)
        {
            IList<UInt32> relevantIds = null;
            if (licenseToId.Count == 0)
            {
                throw new InvalidOperationException(Strings.Error_AllLicensesAlreadyActivated);
            }

            if (totalLicenses.Count == 1 && licenseToId.ContainsKey(totalLicenses.Keys.First()))
            {
                foreach (ITicketLicense t in ticketLicenses)
                // There is only one license
                {
                    if (t.Activations != null)
                    {
                        // A license whose activations all carry a date counts as used up and is
                        // skipped.
                        if (!t.Activations.Any(p => string.IsNullOrEmpty(p.ActivationDate)))
                        {
                            continue;
                        }
                    }

                    relevantIds = new List<uint>() { t.TicketLicenseId2 };
                    break;
                }

                if (relevantIds == null)
                {
                    throw new InvalidOperationException(Strings.Error_AllLicensesAlreadyActivated);
                }
            }

            return relevantIds;
        }

        /// <summary>
        /// Only the first ticket license's firm codes are considered. The checks run in a fixed
        /// order: 101597 for a CmLicense context, then 6000437 with 5000304 as fallback, then
        /// 5000304 for a License context, each returned alone when TicketsContentMatches holds.
        /// Otherwise the given set is returned, without 6000437 for runtime targets.
        /// </summary>
        private HashSet<UInt32> TryToPickSingleFirmCodeToUse(HashSet<UInt32> codes, ITicketInformation ticketInformation, out HashSet<UInt32> alternativeSingleCodeToUse)
        {
            alternativeSingleCodeToUse = null;
            // Without ticket information, the candidate codes are returned unchanged and no
            // alternative is set.
            if (ticketInformation == null || ticketInformation.TicketLicenses == null)
            {
                return codes;
            }

            HashSet<UInt32> pickedCode = new HashSet<uint>();
            HashSet<UInt32> firmCodes = new HashSet<uint>();
            // IDEA: licenses within 1 ticket are  either for runtime or for development. Due to that sake we check the first license

            foreach (ILicensingSystem ls in ticketInformation.TicketLicenses[0].LicensingSystems)
            {
                firmCodes.Add(ls.FirmCode);
            }

            // Container is runtime -> utilize only this container
            if (this._context.Container == LicenseContainer.CmLicense && TicketsContentMatches(firmCodes, codes, 101597u))
            {
                pickedCode.Add(101597u);
                return pickedCode;
            }

            // If developer license is offered it is better to pick up development container (challange/response requiered to install License to RTE doesn't exist anymore). TC-LIC-50.1
            if (TicketsContentMatches(firmCodes, codes, 6000437u))
            {
                // A ticket offering both 6000437 and 5000304, on a container holding both, returns
                // {6000437} with {5000304} as the alternative for the retry in
                // TryToPerformActivation.
                pickedCode.Add(6000437u);
                if (TicketsContentMatches(firmCodes, codes, 5000304u))
                {
                    alternativeSingleCodeToUse = new HashSet<uint>() { 5000304u };
                }
                return pickedCode;
            }

            if (this._context.Container == LicenseContainer.License && TicketsContentMatches(firmCodes, codes, 5000304u))
            {
                pickedCode.Add(5000304u);
                return pickedCode;
            }

            // This removes from the caller's set; AvailableFirmCodes builds a new set on every
            // read, so the removal does not carry into later calls.
            if (this._context.Target == LicenseTarget.Runtime && codes.Contains(6000437u))
            {
                codes.Remove(6000437u);
            }

            // ELREVIA 2 - no longer supported by tickets
            if (firmCodes.All(p => p == 6000437u))
            {
                // All is also true for an empty set, so a first ticket license without licensing
                // systems throws here too.
                throw new InvalidOperationException(string.Format(Strings.Error_ContainerDoesNotFitToTicket, this._container.DisplayName));
            }

            return codes;
        }

        /// <summary>
        /// True when the firm code is in both the ticket's codes and the candidates and, for an
        /// ILicenseContainer2, also among the container's own firm codes; code 5000304 present in
        /// both sets but missing from the container yields false.
        /// </summary>
        private bool TicketsContentMatches(HashSet<UInt32> ticketCodes, HashSet<UInt32> codesToMatch, uint firmCodeToCheck)
        {
            if (_container is ILicenseContainer2 container2)
            {
                return container2.FirmCodes.Contains(firmCodeToCheck) && ticketCodes.Contains(firmCodeToCheck) && codesToMatch.Contains(firmCodeToCheck);
            }

            return ticketCodes.Contains(firmCodeToCheck) && codesToMatch.Contains(firmCodeToCheck);
        }

        /// <summary>
        /// Called from both list view check events and after leaving the activation page, so Next
        /// always follows the checked rows and the open license flag.
        /// </summary>
        private void SetEnableNext()
        {
            if (_lvLicenses.CheckedItems.Count > 0 && _bOpenLicensesAvailable)
            {
                wizardControl.EnableNextButton = WizardControl.Status.Enable;
            }
            else
            {
                wizardControl.EnableNextButton = WizardControl.Status.Disable;
            }
        }

        /// <summary>
        /// Activates with no license ID list, catching every error to show it, focus the server box
        /// and return false; the finally block restores the cursor on both paths.
        /// </summary>
        private bool PerformLegacyLicenseActivation(string stTicketId, string url, HashSet<UInt32> relevantFirmCodes)
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                _container.Activate(url, stTicketId, relevantFirmCodes, null);
            }
            catch (Exception e)
            {
                APEnvironment.MessageService.Error(e.Message, "ExceptionOnPerformLegacyLicenseActivation");
                _licenseServerComboBox.Focus();
                return false;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

            return true;
        }

        /// <summary>
        /// Union of the firm codes of all installed licenses and the defaults from Initialize,
        /// built anew on each read, with duplicates collapsing in the set.
        /// </summary>
        private HashSet<uint> AvailableFirmCodes
        {
            get
            {
                HashSet<uint> firmCodes = new HashSet<uint>();
                if (_containerToLicenses != null)
                {
                    foreach (IEnumerable<ILicenseInfo> licenses in _containerToLicenses.Values)
                    {
                        foreach (ILicenseInfo licenseInfo in licenses)
                        {
                            firmCodes.Add(licenseInfo.FirmCode);
                        }
                    }
                }
                firmCodes.AddRange(_defaultFirmcodes);
                return firmCodes;
            }
        }

        /// <summary>
        /// Clearing _licenseToId drops the selection page from the computed route except while it
        /// is the current page, so going back from it still lands on the activation page, and a
        /// later Next reads the ticket again.
        /// </summary>
        protected override void OnBackClick(object sender, CancelEventArgs e)
        {
            if(_licenseToId != null)
                _licenseToId.Clear();
            UpdatePageSequence(false);
            SelectPage(_previousPage);
            e.Cancel = true;
        }

        /// <summary>
        /// Temporary request file named after the container's serial number in the user's temp
        /// folder; reading it needs a non-null _container.
        /// </summary>
        private string TempContextFileName
        {
            get
            {
                return Path.Combine(Path.GetTempPath(), _container.SerialNumber + ".WibuCmRaC");
            }
        }

        /// <summary>
        /// Setting DialogResult to None keeps the modal dialog open after an error, while reaching
        /// the end sets OK, which closes it.
        /// </summary>
        protected override void OnFinishClick(object sender, EventArgs e)
		{
			if (GetSelectedPage() == _requestPage)
			{
                SoftwareVendor item = _vendorComboBox.SelectedItem as SoftwareVendor;

                // The firm code comes from the selected vendor or, when none is selected, from
                // typed text that parses as an unsigned 32-bit number; text such as "abc" fails
                // and the user is asked for a firm code.
                uint? uiFirmCode = null;
                if (item != null)
                {
                    uiFirmCode = item.FirmCode;
                }
                else
                {
                    uint temp;
                    if (UInt32.TryParse(_vendorComboBox.Text, out temp))
                    {
                        uiFirmCode = temp;
                    }
                }

                if (uiFirmCode == null)
                {
                    APEnvironment.MessageService.Error(Properties.Resources.FirmCodeRequired, "FirmCodeRequired");
                    _vendorComboBox.Focus();
                    DialogResult = DialogResult.None;
                    return;
                }

                if (_container == null)
                {
                    APEnvironment.MessageService.Error(Properties.Resources.ContainerRequired, "ContainerRequired");
                    _cbContainer2.Focus();
                    DialogResult = DialogResult.None;
                    return;
                }

                // The request file is first written to the temp path and then copied, overwriting,
                // to the chosen path. The finally block deletes the temp file and ignores delete
                // errors, also when the target path turns out to be empty.
                string stFileName = TempContextFileName;
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    _container.CreateContextFile(((uint)uiFirmCode).ToEnumerable(), stFileName);
                    if (!string.IsNullOrEmpty(_contextFileTextBox.Text.Trim()))
                    {
                        AuthFile.Copy(stFileName, _contextFileTextBox.Text, true);
                    }
                    else
                    {
                        APEnvironment.MessageService.Error(Properties.Resources.FilePathRequired, "FilePathRequired");
                        _contextFileTextBox.Focus();
                        DialogResult = DialogResult.None;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    APEnvironment.MessageService.Error(ex.Message, "ExceptionOnOnFinishClickWithRequestPage");
                    DialogResult = DialogResult.None;
                    return;
                }
                finally
                {
                    try
                    {
                        AuthFile.Delete(stFileName);
                    }
                    catch
                    {
                    }
                    this.Cursor = Cursors.Default;
                }
            }
            else if (GetSelectedPage() == _installationPage)
            {
                if (_installLicenseTextBox.Text.Trim().Length == 0)
                {
                    APEnvironment.MessageService.Error(Properties.Resources.FilePathRequired, "FilePathRequired");
                    _installLicenseTextBox.Focus();
                    DialogResult = DialogResult.None;
                    return;
                }

                if (_container == null)
                {
                    APEnvironment.MessageService.Error(Properties.Resources.ContainerRequired, "ContainerRequired");
                    _cbContainer3.Focus();
                    DialogResult = DialogResult.None;
                    return;
                }
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    // A false result from the container keeps the dialog open with an error naming
                    // the container; success shows a confirmation before the dialog closes with
                    // OK.
                    if (_container.InstallUpdateFile(_installLicenseTextBox.Text))
                    {
                        APEnvironment.MessageService.Information(string.Format(Properties.Resources.LicenseSuccessfullyInstalled, _container.DisplayName), "LicenseSuccessfullyInstalled");
                    }
                    else
                    {
                        APEnvironment.MessageService.Error(Properties.Resources.LicenseNotInstalled, "LicenseNotInstalled", _container.DisplayName);
                        _installLicenseTextBox.Focus();
                        DialogResult = DialogResult.None;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    APEnvironment.MessageService.Error(ex.Message, "ExceptionOnOnFinishClickWithInstallationPage");
                    DialogResult = DialogResult.None;
                    return;
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Every page change recomputes the neighbours and buttons, and on the activation route
        /// focus moves to the ticket box.
        /// </summary>
        protected override void OnWizardPageEnter( WizardPage wp, WizardControl wc )
        {
            base.OnWizardPageEnter( wp, wc );

            UpdatePageSequence(false);

            if (_activateLicenseRadioButton.Checked)
            {
                _ticketIdTextBox.Focus();
            }
        }

        /// <summary>
        /// The first call selects the first visible page, and later calls locate the current page
        /// in the visible list. On the activation route with two open names and no repository
        /// result, the activation page sits at index 1, with the what-to-do page before it and the
        /// selection page after it. A page missing from the list gives index -1: no previous page,
        /// and the first visible page as next.
        /// </summary>
        private void UpdatePageSequence( bool bInitialCall )
        {
            WizardPage[] visiblePages = CalculateVisibleWizardPages();

            WizardPage selectedWizardPage;
            if ( bInitialCall )
            {
                SelectPage( visiblePages[0] );
                selectedWizardPage = visiblePages[0];
            }
            else
            {
                selectedWizardPage = GetSelectedPage();
            }

            Debug.Assert( selectedWizardPage != null );
            int iPos = Array.IndexOf( visiblePages, selectedWizardPage );

            _previousPage = null;
            if ( iPos > 0 )
            {
                _previousPage = visiblePages[iPos - 1];
            }

            _nextPage = null;
            if ( iPos < visiblePages.Length - 1 )
            {
                _nextPage = visiblePages[iPos + 1];
            }

            wizardControl.EnableBackButton = _previousPage != null ? WizardControl.Status.Enable : WizardControl.Status.Disable;
            wizardControl.EnableCancelButton = WizardControl.Status.Enable;
            wizardControl.EnableCloseButton = WizardControl.Status.Disable;
            // Finish stays off on the selection page because its activation runs from Next;
            // elsewhere it is on only for the last page of the route.
            if (selectedWizardPage == _selectLicensesPage)
            {
                wizardControl.EnableFinishButton = WizardControl.Status.Disable;
            }
            else
            {
                wizardControl.EnableFinishButton = _nextPage == null ? WizardControl.Status.Enable : WizardControl.Status.Disable;
            }
            wizardControl.EnableHelpButton = WizardControl.Status.Disable;
            wizardControl.EnableNextButton = _nextPage != null ? WizardControl.Status.Enable : WizardControl.Status.Disable;
            wizardControl.EnableUpdateButton = WizardControl.Status.Disable;
        }

        /// <summary>
        /// Builds the route from the checked radio button. Activation includes the selection page
        /// when more than one license name is open and no repository result exists, or while that
        /// page is current. Install and request each add their single page, and with no button
        /// checked only the first page remains.
        /// </summary>
        private WizardPage[] CalculateVisibleWizardPages()
        {
            if ( _activateLicenseRadioButton.Checked )
            {
                if (_licenseToId != null && _licenseToId.Count > 1)
                {
                    if (_repositoryResult == null)
                    {
                        return new[] { _whatToDoPage, _activationPage, _selectLicensesPage, _activationFinishPage };
                    }
                    return new[] { _whatToDoPage, _activationPage, _activationFinishPage };
                }
                else if (GetSelectedPage() == _selectLicensesPage)
                    return new[] { _whatToDoPage, _activationPage, _selectLicensesPage, _activationFinishPage };
                else
                    return new[] { _whatToDoPage, _activationPage, _activationFinishPage };
            }
            if ( _installLicenseRadioButton.Checked )
            {
                return new[] { _whatToDoPage, _installationPage };
            }
            if ( _requestLicenseRadioButton.Checked )
            {
                return new[] { _whatToDoPage, _requestPage };
            }
            return new[] { _whatToDoPage, };
        }

        /// <summary>
        /// The refill flag is raised around the index change, so OnLvLicensesItemChecked skips
        /// UpdatePageSequence during the switch; it is reset to false afterwards in every case.
        /// </summary>
        private void SelectPage( WizardPage wizardPage )
        {
            _bDuringRefill = true;
            wizardControl.SelectedIndex = wizardControl.WizardPages.IndexOf( wizardPage );
            _bDuringRefill = false;
        }

        /// <summary>
        /// Maps the control's selected index to the page at that position among the WizardPage
        /// entries.
        /// </summary>
        private WizardPage GetSelectedPage()
        {
            return  wizardControl.WizardPages.OfType<WizardPage>().ElementAt( wizardControl.SelectedIndex );
        }

        /// <summary>
        /// Seeds the save dialog with the current path and writes back only a confirmed choice.
        /// </summary>
        private void _saveRequestButton_Click(object sender, EventArgs e)
        {
            _saveRequestFileDialog.FileName = _contextFileTextBox.Text;
            if (_saveRequestFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                _contextFileTextBox.Text = _saveRequestFileDialog.FileName;
            }
        }

        /// <summary>
        /// Same pattern for the update file to install: the text box is changed only when the user
        /// confirms.
        /// </summary>
        private void _installLicenseButton_Click(object sender, EventArgs e)
        {
            _installLicenseFileDialog.FileName = _installLicenseTextBox.Text;
            if (_installLicenseFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                _installLicenseTextBox.Text = _installLicenseFileDialog.FileName;
            }
        }

        /// <summary>
        /// ItemChecked is raised after the check state changes, so SetEnableNext sees the current
        /// count; the route is recomputed only outside refills and page switches.
        /// </summary>
        private void OnLvLicensesItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (!_bDuringRefill)
            {
                UpdatePageSequence(false);
            }

            SetEnableNext();
        }

        /// <summary>
        /// The service is invoked as a delegate, and its result replaces any earlier one, even when
        /// it is null. Setting the ticket text raises the text change handler and with it the
        /// container preselection; a null result clears the ticket and the count label.
        /// </summary>
        private void OnBtnSelectFromRepClick(object sender, EventArgs e)
        {
            ILicenseRepositoryService service = APEnvironment.TryCreateLicenseRepositoryService();
            if (service != null)
            {
                _repositoryResult = service();
                if (_repositoryResult != null)
                {
                    _ticketIdTextBox.Text = _repositoryResult.TicketId;
                    _lbSelectedLicenses.Text = string.Format(Properties.Resources.NumberSelectedText, _repositoryResult.SelectedLicenseIds.Count());
                }
                else
                {
                    _ticketIdTextBox.Text = string.Empty;
                    _lbSelectedLicenses.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// ItemCheck is raised before the state changes, so the count seen here is still the old
        /// one; the ItemChecked call that follows brings the button up to date.
        /// </summary>
        private void OnLvLicensesItemCheck(object sender, ItemCheckEventArgs e)
        {
            SetEnableNext();
        }

        /// <summary>
        /// Each edit of the ticket text may complete a well-formed ticket ID, so the container
        /// preselection is tried again.
        /// </summary>
        private void OnTicketIdTextBoxTextChanged(object sender, EventArgs e)
        {
            PreSelectContainer();
        }

        /// <summary>
        /// Runs on each ticket or server change. It needs a valid URL and a well-formed ticket,
        /// then fetches ticket information and picks a container. Because ValidateUrl reports
        /// problems itself, an empty or malformed server text shows its message on each change.
        /// Lookup errors are ignored, leaving the selection unchanged.
        /// </summary>
        private void PreSelectContainer()
        {
            string stTicketId = _ticketIdTextBox.Text;
            string stUrl = ValidateUrl();

            // If the URL is invalid the initialization and operations on TicketServer should not be done
            if (string.IsNullOrEmpty(stUrl))
            {
                return;
            }

            if (IsValidTicket(stTicketId))
            {
                if (!_communicationManagerInitialized)
                {
                    CodeMeterWebCommunicationManager554.Initialize(stUrl);
                    _communicationManagerInitialized = true;
                }
                ITicketInformation ticketInformation = null;
                try
                {
                    ticketInformation = CodeMeterWebCommunicationManager554.GetTicketInformation(stTicketId);
                }
                catch (Exception)
                {
                    
                }

                PreSelectContainer(ticketInformation);
            }
        }

        /// <summary>
        /// Container priority follows the ticket's firm codes: 6000437 first, then 5000304, then
        /// 101597, each time taking the first ILicenseContainer2 that holds the code. The match is
        /// looked up in the activation combo box by serial number; if that container is not listed,
        /// IndexOf yields -1 and the selection is cleared.
        /// </summary>
        private void PreSelectContainer(ITicketInformation ticketInformation)
        {
            bool bContainsDev = false;
            bool bContainsEngeneering = false;
            bool bContainsRuntime = false;

            if (ticketInformation == null)
            {
                return;
            }

            foreach (ITicketLicense ticketLicense in ticketInformation.TicketLicenses)
            {
                bContainsDev |= ticketLicense.LicensingSystems.Any(p => p.FirmCode == 6000437u);
                bContainsEngeneering |= ticketLicense.LicensingSystems.Any(p => p.FirmCode == 5000304u);
                bContainsRuntime |= ticketLicense.LicensingSystems.Any(p => p.FirmCode == 101597u);
            }

            ILicenseContainer bestContainer = null;

            if (bContainsDev)
            {
                bestContainer = _containerToLicenses.Keys.OfType<ILicenseContainer2>()
                    .FirstOrDefault(p => p.FirmCodes.Any(fc => fc == 6000437u));
            }

            if (bestContainer == null && bContainsEngeneering)
            {
                bestContainer = _containerToLicenses.Keys.OfType<ILicenseContainer2>()
                    .FirstOrDefault(p => p.FirmCodes.Any(fc => fc == 5000304u));
            }

            if (bestContainer == null && bContainsRuntime)
            {
                bestContainer = _containerToLicenses.Keys.OfType<ILicenseContainer2>().FirstOrDefault(p => p.FirmCodes.Any(fc => fc == 101597u));
            }

            if (bestContainer != null)
            {
                ContainerItem item = _cbContainer.Items.OfType<ContainerItem>().FirstOrDefault(p => p.Container.SerialNumber == bestContainer.SerialNumber);
                _cbContainer.SelectedIndex = _cbContainer.Items.IndexOf(item);
            }
        }

        /// <summary>
        /// Shared by all three container combo boxes, so _container follows whichever one changed
        /// last. For the request page's combo box, the default request file path is set to the
        /// desktop and named after the container's serial number.
        /// </summary>
        private void OnContainerComboboxSelectedIndexChanged(object sender, EventArgs e)
        {
            var container = sender as ComboBox;
            var comboBox = sender as ComboBox;

            _container = (comboBox?.SelectedItem as ContainerItem)?.Container as ILicenseContainer3;
            if (container == _cbContainer2)
            {
                _contextFileTextBox.Text =
                    Path.Combine(
                        Environment.GetFolderPath(
                            Environment.SpecialFolder.Desktop)
                        , $"Container_{(_container.SerialNumber + ".WibuCmRaC")}");
                _contextFileTextBox.Refresh();
            }
        }

        /// <summary>
        /// A different server can give a different ticket lookup result, so the container
        /// preselection runs again.
        /// </summary>
        private void OnLicenseServerComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            PreSelectContainer();
        }
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer components are released only on explicit disposal, not on the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout in which the order of pages added to WizardPages fixes the indices
        /// used by SelectPage and GetSelectedPage. The initial index 1 set here is replaced in
        /// OnLoad. The three container combo boxes are wired to one shared handler, and the ticket
        /// box, server box and list view to their own handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateLicensesWizardDialog));
            this._whatToDoPage = new WizardPage();
            this._installLicenseRadioButton = new System.Windows.Forms.RadioButton();
            this._requestLicenseRadioButton = new System.Windows.Forms.RadioButton();
            this._activateLicenseRadioButton = new System.Windows.Forms.RadioButton();
            this._activationPage = new WizardPage();
            this._lbContainer = new System.Windows.Forms.Label();
            this._cbContainer = new System.Windows.Forms.ComboBox();
            this._lbSelectedLicenses = new System.Windows.Forms.Label();
            this._btnSelectFromRep = new System.Windows.Forms.Button();
            this._licenseServerComboBox = new System.Windows.Forms.ComboBox();
            this._ticketIdTextBox = new System.Windows.Forms.MaskedTextBox();
            this._requestPage = new WizardPage();
            this._cbContainer2 = new System.Windows.Forms.ComboBox();
            this._contextFileButton = new System.Windows.Forms.Button();
            this._contextFileTextBox = new System.Windows.Forms.TextBox();
            this._vendorComboBox = new System.Windows.Forms.ComboBox();
            this._installationPage = new WizardPage();
            this.label16 = new System.Windows.Forms.Label();
            this._cbContainer3 = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this._installLicenseButton = new System.Windows.Forms.Button();
            this._installLicenseTextBox = new System.Windows.Forms.TextBox();
            this._activationFinishPage = new WizardPage();
            this._saveRequestFileDialog = new System.Windows.Forms.SaveFileDialog();
            this._installLicenseFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._selectLicensesPage = new WizardPage();
            this.label12 = new System.Windows.Forms.Label();
            this._lvLicenses = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label3 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label4 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label6 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label7 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label8 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label9 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label10 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label11 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label5 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label15 = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label13 = new System.Windows.Forms.Label();
            this._whatToDoPage.SuspendLayout();
            this._activationPage.SuspendLayout();
            this._requestPage.SuspendLayout();
            this._installationPage.SuspendLayout();
            this._activationFinishPage.SuspendLayout();
            this._selectLicensesPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.Picture = ((System.Drawing.Image)(resources.GetObject("wizardControl.Picture")));
            this.wizardControl.SelectedIndex = 1;
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.WizardPages.AddRange(new WizardPage[] {
            this._whatToDoPage,
            this._activationPage,
            this._selectLicensesPage,
            this._requestPage,
            this._installationPage,
            this._activationFinishPage});
            // 
            // label1
            // 
            label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // label2
            // 
            label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label3
            // 
            label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // label4
            // 
            label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
            label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.FlatStyle = System.Windows.Forms.FlatStyle.System;
            label7.Name = "label7";
            // 
            // label8
            // 
            label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // label9
            // 
            label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.FlatStyle = System.Windows.Forms.FlatStyle.System;
            label10.Name = "label10";
            // 
            // label11
            // 
            label11.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            label5.Name = "label5";
            // 
            // label15
            // 
            resources.ApplyResources(label15, "label15");
            label15.Name = "label15";
            // 
            // label13
            // 
            resources.ApplyResources(label13, "label13");
            label13.FlatStyle = System.Windows.Forms.FlatStyle.System;
            label13.Name = "label13";
            // 
            // _whatToDoPage
            // 
            resources.ApplyResources(this._whatToDoPage, "_whatToDoPage");
            this._whatToDoPage.Controls.Add(label3);
            this._whatToDoPage.Controls.Add(this._installLicenseRadioButton);
            this._whatToDoPage.Controls.Add(label2);
            this._whatToDoPage.Controls.Add(this._requestLicenseRadioButton);
            this._whatToDoPage.Controls.Add(label1);
            this._whatToDoPage.Controls.Add(this._activateLicenseRadioButton);
            this._whatToDoPage.FullPage = false;
            this._whatToDoPage.Name = "_whatToDoPage";
            this._whatToDoPage.Selected = false;
            // 
            // _installLicenseRadioButton
            // 
            resources.ApplyResources(this._installLicenseRadioButton, "_installLicenseRadioButton");
            this._installLicenseRadioButton.Name = "_installLicenseRadioButton";
            this._installLicenseRadioButton.UseVisualStyleBackColor = true;
            // 
            // _requestLicenseRadioButton
            // 
            resources.ApplyResources(this._requestLicenseRadioButton, "_requestLicenseRadioButton");
            this._requestLicenseRadioButton.Name = "_requestLicenseRadioButton";
            this._requestLicenseRadioButton.UseVisualStyleBackColor = true;
            // 
            // _activateLicenseRadioButton
            // 
            resources.ApplyResources(this._activateLicenseRadioButton, "_activateLicenseRadioButton");
            this._activateLicenseRadioButton.Checked = true;
            this._activateLicenseRadioButton.Name = "_activateLicenseRadioButton";
            this._activateLicenseRadioButton.TabStop = true;
            this._activateLicenseRadioButton.UseVisualStyleBackColor = true;
            // 
            // _activationPage
            // 
            resources.ApplyResources(this._activationPage, "_activationPage");
            this._activationPage.Controls.Add(this._lbContainer);
            this._activationPage.Controls.Add(this._cbContainer);
            this._activationPage.Controls.Add(this._lbSelectedLicenses);
            this._activationPage.Controls.Add(this._btnSelectFromRep);
            this._activationPage.Controls.Add(label7);
            this._activationPage.Controls.Add(this._licenseServerComboBox);
            this._activationPage.Controls.Add(label6);
            this._activationPage.Controls.Add(this._ticketIdTextBox);
            this._activationPage.Controls.Add(label4);
            this._activationPage.FullPage = false;
            this._activationPage.Name = "_activationPage";
            // 
            // _lbContainer
            // 
            resources.ApplyResources(this._lbContainer, "_lbContainer");
            this._lbContainer.Name = "_lbContainer";
            // 
            // _cbContainer
            // 
            this._cbContainer.FormattingEnabled = true;
            resources.ApplyResources(this._cbContainer, "_cbContainer");
            this._cbContainer.Name = "_cbContainer";
            this._cbContainer.SelectedIndexChanged += new System.EventHandler(this.OnContainerComboboxSelectedIndexChanged);
            // 
            // _lbSelectedLicenses
            // 
            resources.ApplyResources(this._lbSelectedLicenses, "_lbSelectedLicenses");
            this._lbSelectedLicenses.Name = "_lbSelectedLicenses";
            // 
            // _btnSelectFromRep
            // 
            resources.ApplyResources(this._btnSelectFromRep, "_btnSelectFromRep");
            this._btnSelectFromRep.Name = "_btnSelectFromRep";
            this._btnSelectFromRep.UseVisualStyleBackColor = true;
            this._btnSelectFromRep.Click += new System.EventHandler(this.OnBtnSelectFromRepClick);
            // 
            // _licenseServerComboBox
            // 
            this._licenseServerComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._licenseServerComboBox, "_licenseServerComboBox");
            this._licenseServerComboBox.Name = "_licenseServerComboBox";
            this._licenseServerComboBox.Sorted = true;
            this._licenseServerComboBox.SelectedIndexChanged += new System.EventHandler(this.OnLicenseServerComboBoxSelectedIndexChanged);
            // 
            // _ticketIdTextBox
            // 
            resources.ApplyResources(this._ticketIdTextBox, "_ticketIdTextBox");
            this._ticketIdTextBox.Name = "_ticketIdTextBox";
            this._ticketIdTextBox.TextChanged += new System.EventHandler(this.OnTicketIdTextBoxTextChanged);
            // 
            // _requestPage
            // 
            resources.ApplyResources(this._requestPage, "_requestPage");
            this._requestPage.Controls.Add(label13);
            this._requestPage.Controls.Add(this._cbContainer2);
            this._requestPage.Controls.Add(label5);
            this._requestPage.Controls.Add(this._contextFileButton);
            this._requestPage.Controls.Add(this._contextFileTextBox);
            this._requestPage.Controls.Add(label10);
            this._requestPage.Controls.Add(this._vendorComboBox);
            this._requestPage.Controls.Add(label9);
            this._requestPage.Controls.Add(label8);
            this._requestPage.FullPage = false;
            this._requestPage.Name = "_requestPage";
            this._requestPage.Selected = false;
            // 
            // _cbContainer2
            // 
            this._cbContainer2.FormattingEnabled = true;
            resources.ApplyResources(this._cbContainer2, "_cbContainer2");
            this._cbContainer2.Name = "_cbContainer2";
            this._cbContainer2.SelectedIndexChanged += new System.EventHandler(this.OnContainerComboboxSelectedIndexChanged);
            // 
            // _contextFileButton
            // 
            resources.ApplyResources(this._contextFileButton, "_contextFileButton");
            this._contextFileButton.Name = "_contextFileButton";
            this._contextFileButton.UseVisualStyleBackColor = true;
            this._contextFileButton.Click += new System.EventHandler(this._saveRequestButton_Click);
            // 
            // _contextFileTextBox
            // 
            resources.ApplyResources(this._contextFileTextBox, "_contextFileTextBox");
            this._contextFileTextBox.Name = "_contextFileTextBox";
            // 
            // _vendorComboBox
            // 
            this._vendorComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._vendorComboBox, "_vendorComboBox");
            this._vendorComboBox.Name = "_vendorComboBox";
            this._vendorComboBox.Sorted = true;
            // 
            // _installationPage
            // 
            resources.ApplyResources(this._installationPage, "_installationPage");
            this._installationPage.Controls.Add(this.label16);
            this._installationPage.Controls.Add(this._cbContainer3);
            this._installationPage.Controls.Add(this.label14);
            this._installationPage.Controls.Add(this._installLicenseButton);
            this._installationPage.Controls.Add(this._installLicenseTextBox);
            this._installationPage.Controls.Add(label11);
            this._installationPage.FullPage = false;
            this._installationPage.Name = "_installationPage";
            this._installationPage.Selected = false;
            // 
            // label16
            // 
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            // 
            // _cbContainer3
            // 
            this._cbContainer3.FormattingEnabled = true;
            resources.ApplyResources(this._cbContainer3, "_cbContainer3");
            this._cbContainer3.Name = "_cbContainer3";
            this._cbContainer3.SelectedIndexChanged += new System.EventHandler(this.OnContainerComboboxSelectedIndexChanged);
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // _installLicenseButton
            // 
            resources.ApplyResources(this._installLicenseButton, "_installLicenseButton");
            this._installLicenseButton.Name = "_installLicenseButton";
            this._installLicenseButton.UseVisualStyleBackColor = true;
            this._installLicenseButton.Click += new System.EventHandler(this._installLicenseButton_Click);
            // 
            // _installLicenseTextBox
            // 
            resources.ApplyResources(this._installLicenseTextBox, "_installLicenseTextBox");
            this._installLicenseTextBox.Name = "_installLicenseTextBox";
            // 
            // _activationFinishPage
            // 
            resources.ApplyResources(this._activationFinishPage, "_activationFinishPage");
            this._activationFinishPage.Controls.Add(label15);
            this._activationFinishPage.FullPage = false;
            this._activationFinishPage.Name = "_activationFinishPage";
            this._activationFinishPage.Selected = false;
            // 
            // _saveRequestFileDialog
            // 
            this._saveRequestFileDialog.DefaultExt = "WibuCmRaC";
            resources.ApplyResources(this._saveRequestFileDialog, "_saveRequestFileDialog");
            // 
            // _installLicenseFileDialog
            // 
            this._installLicenseFileDialog.DefaultExt = "WibuCmRaU";
            this._installLicenseFileDialog.FileName = "openFileDialog1";
            resources.ApplyResources(this._installLicenseFileDialog, "_installLicenseFileDialog");
            // 
            // _selectLicensesPage
            // 
            resources.ApplyResources(this._selectLicensesPage, "_selectLicensesPage");
            this._selectLicensesPage.Controls.Add(this.label12);
            this._selectLicensesPage.Controls.Add(this._lvLicenses);
            this._selectLicensesPage.FullPage = false;
            this._selectLicensesPage.Name = "_selectLicensesPage";
            this._selectLicensesPage.Selected = false;
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // _lvLicenses
            // 
            this._lvLicenses.CheckBoxes = true;
            this._lvLicenses.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            resources.ApplyResources(this._lvLicenses, "_lvLicenses");
            this._lvLicenses.HideSelection = false;
            this._lvLicenses.Name = "_lvLicenses";
            this._lvLicenses.UseCompatibleStateImageBehavior = false;
            this._lvLicenses.View = System.Windows.Forms.View.Details;
            this._lvLicenses.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnLvLicensesItemCheck);
            this._lvLicenses.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.OnLvLicensesItemChecked);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // UpdateLicensesWizardDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateLicensesWizardDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this._whatToDoPage.ResumeLayout(false);
            this._whatToDoPage.PerformLayout();
            this._activationPage.ResumeLayout(false);
            this._activationPage.PerformLayout();
            this._requestPage.ResumeLayout(false);
            this._requestPage.PerformLayout();
            this._installationPage.ResumeLayout(false);
            this._installationPage.PerformLayout();
            this._activationFinishPage.ResumeLayout(false);
            this._activationFinishPage.PerformLayout();
            this._selectLicensesPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
