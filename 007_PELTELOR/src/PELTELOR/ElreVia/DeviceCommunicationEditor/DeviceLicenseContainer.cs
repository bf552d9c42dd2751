/*
 * Exposes one license container on a connected device, described by a DongleItem and reached
 * through an IOnlineDevice5, through the ILicenseContainer3 interface. Activation, context-file
 * creation, update installation and license return are handed to the nested ActivationHelper,
 * which opens a new RTSCommunicationManager on the device for each call and disposes it at the end
 * of that call. Backup and restore work as a pair. CreateLicenseBackup copies a context file into
 * a per-ticket folder under a serial-derived name. RestoreLicense installs that file if it is
 * there and otherwise fetches the content again from the license server. FirmCodes decides which
 * firm codes the container is asked about, from an OEM hook or from the serial prefix.
 */
namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using PELTELOR.ElreVia;
    using PELTELOR.ElreVia.CodeMeter;
    using PELTELOR.ElreVia.Core;
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Online;
    using PELTELOR.ElreVia.Logging;
    using PELTELOR.ElreVia.LicenseManagement;
    using PELTELOR.ElreVia.MessageService;
    using PELTELOR.ElreVia.Utilities;

    public class DeviceLicenseContainer : PELTELOR.ElreVia.LicenseManagement.ILicenseContainer3
    {
        /// <summary>
        /// One helper is created per container and holds no state, so its methods can be called in
        /// any order.
        /// </summary>
        private readonly ActivationHelper _activationHelper = new ActivationHelper();
        private readonly DongleItem _item;
        private readonly IOnlineDevice5 _onlineDevice;
        /// <summary>
        /// Both gateway URLs are rebuilt from DefaultLicenseServer on every
        /// TryReloadLicenseFileFromServer call and are read only there.
        /// </summary>
        private string _stUrl = string.Empty;
        private string _stUrlInfo = string.Empty;

        /// <exception cref="ArgumentNullException" />
        public DeviceLicenseContainer(DongleItem item, IOnlineDevice5 onlineDevice)
        {
            // Both dependencies are required, because every property and method below dereferences
            // them without further checks.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (onlineDevice == null)
            {
                throw new ArgumentNullException("onlineDevice");
            }

            this._item = item;
            this._onlineDevice = onlineDevice;
        }

        //--------------- Instance Properties -------------

        #region ILicenseContainer2 Members

        public bool CanBlink
        {
            get
            {
                return false;
            }
        }

        public bool CanUpdateLicenses
        {
            get
            {
                return true;
            }
        }

        public string DisplayName
        {
            get
            {
                return this._item.InfoText;
            }
        }

        public long Handle
        {
            get
            {
                return this._item.Handle;
            }
        }

        public string SerialNumber
        {
            get
            {
                return this._item.SerialNumber;
            }
        }
        #endregion

        #region ILicenseContainer Members        

        public bool CanReturnLicense
        {
            get
            {
                bool bError;
                // IsHardDongle returns true when it cannot parse the info text, and the error flag
                // is dropped here, so an unparsable container still reports that it can return
                // licenses.
                return this._item.IsHardDongle(out bError);
            }
        }

        public bool CanRestoreLicense
        {
            get
            {
                return true;
            }
        }

        public bool CanBorrowLicense
        {
            get
            {
                return false;
            }
        }
        #endregion

        //--------------- Instance Methods ----------------

        #region ILicenseContainer2 Members

        public bool Activate(string stUrl, string stTicketId, IEnumerable<uint> firmCodes, IEnumerable<int> licenseIds)
        {
            // This overload takes license ids as int, which the helper passes on as LicenseIds.
            // The uint overload further down uses LicenseIds2 instead.
            return this._activationHelper.Activate(this._onlineDevice, this._item, this, stUrl, stTicketId, firmCodes, licenseIds);
        }

        /// <exception cref="NotSupportedException" />
        public void Blink()
        {
            // Matches CanBlink, which always reports false.
            throw new NotSupportedException();
        }

        public void CreateContextFile(IEnumerable<uint> firmCodes, string stFileName)
        {
            this._activationHelper.CreateContextFile(this._onlineDevice, this.Handle, firmCodes, stFileName);
        }

        public bool InstallUpdateFile(string stFilename)
        {
            return this._activationHelper.InstallUpdateFile(this._onlineDevice, this.Handle, stFilename);
        }

        public bool ReturnLicense(string stTicketId, uint nFirmCode, string stUrl, IEnumerable<int> licenseIds)
        {
            return this._activationHelper.ReturnLicense(this._onlineDevice, this._item, stTicketId, nFirmCode, stUrl, licenseIds);
        }

        #endregion

        /// <summary>
        /// Strips the characters \ / : * ? " &lt; &gt; | so a serial can be used as a file name.
        /// For example "AB:12/3" becomes "AB123". Null or empty input gives an empty string.
        /// </summary>
        private string NormaliseString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            Regex replaceRegex = new Regex("[\\\\/:*?\"<>|]");
            return replaceRegex.Replace(s, "");
        }

        /// <summary>
        /// Saves a copy of the updated container context to the license backup folder of the ticket, using the device serial as file name.
        /// </summary>
        public void CreateLicenseBackup(string licensePath, string ticketId, IOnlineDevice device)
        {
            // A missing source file is not an error and simply produces no backup.
            if (!AuthFile.Exists(licensePath))
            {
                return;
            }

            // The serial comes from the device's target description, not from
            // DongleItem.SerialNumber. It is null unless the device implements IOnlineDevice21 and
            // its description implements ITargetDescription4. RestoreLicense looks the file up by
            // the serial its caller passes, so the two must agree for a backup to be found.
            string serial = (device as IOnlineDevice21)?.TargetDescription is ITargetDescription4 td ? td.SerialNumber : null;
            string fileName = NormaliseString(serial);
            if (string.IsNullOrEmpty(fileName))
            {
                // With no usable serial, a local timestamp keeps successive backups from
                // overwriting each other. RestoreLicense cannot find such files by serial.
                fileName = "no-sn_" + DateTime.Now.ToString("yyyyMMdd -HHmmss");
            }

            var ticketFolder = GetBackupFolderPath(ticketId);
            var backupPath = Path.Combine(ticketFolder, fileName + ".WibuCmRau");

            if (!Directory.Exists(ticketFolder))
            {
                Directory.CreateDirectory(ticketFolder);
            }

            // Overwrites any earlier backup for the same serial in this ticket folder.
            AuthFile.Copy(licensePath, backupPath, true);
        }

        public void RestoreLicense(string deviceSerial, string ticketId)
        {
            // The path is built the same way as in CreateLicenseBackup, from the same folder,
            // normalised name and extension.
            var ticketFolder = GetBackupFolderPath(ticketId);

            string myFileName = NormaliseString(deviceSerial);
            string myPath = Path.Combine(ticketFolder, myFileName + ".WibuCmRau");
            if (AuthFile.Exists(myPath))
            {
                try
                {
                    // Installation errors are swallowed, and a failed install here does not fall
                    // back to the server.
                    InstallUpdateFile(myPath);
                }
                catch
                {
                }
            }
            else
            {
                // Reached only when no backup file exists for this serial.
                TryReloadLicenseFileFromServer(ticketId, deviceSerial);
            }
        }

        /// <summary>
        /// Every failure ends in an information message or a silent return, so callers never see an
        /// exception from this method.
        /// </summary>
        private void TryReloadLicenseFileFromServer(string ticketId, string deviceSerial)
        {
            try
            {
                // "/gateways/" is used to query ticket information, and "/gateways_173/" is used
                // to fetch the update file.
                this._stUrl = LicenseHelper.DefaultLicenseServer + "/gateways_173/";
                this._stUrlInfo = LicenseHelper.DefaultLicenseServer + "/gateways/";
                CodeMeterWebCommunicationManager.Initialize(this._stUrlInfo, LicenseHelper.GetTemporaryAbsoluteFilename);
                // Takes the box serial from the first activation of the first ticket license.
                // First() throws when either list is empty, and the outer catch turns that into
                // ReloadLicenseFromServerError.
                var boxSerial = CodeMeterWebCommunicationManager.GetTicketInformation(ticketId).TicketLicenses.First().Activations.First().CmBoxSerial;
                var myFileName = NormaliseString(deviceSerial);
                var myPath = LicenseHelper.GetTemporaryAbsoluteFilename(myFileName + ".WibuCmRau");
                // When the ticket has no box serial there is nothing to fetch, and the method
                // returns without a message.
                if (string.IsNullOrEmpty(boxSerial))
                {
                    return;
                }

                // Re-initialising moves the communication manager from the info gateway to the
                // update gateway, so this call must come before GetContextUpdateFileAgain.
                CodeMeterWebCommunicationManager.Initialize(this._stUrl, LicenseHelper.GetTemporaryAbsoluteFilename);

                string newBoxContent;
                CodeMeterWebCommunicationManager.GetContextUpdateFileAgain(ticketId, boxSerial, this._stUrl, out newBoxContent);
                if (string.IsNullOrEmpty(newBoxContent))
                {
                    ((IMessageServiceWithKeys)APEnvironment.MessageService).Information(Strings.ReloadLicenseFromServerError, "ReloadLicenseFromServerError");
                    return;
                }

                try
                {
                    // The downloaded content is written to the shared temporary folder under the
                    // normalised device serial.
                    AuthFile.WriteAllText(myPath, newBoxContent);
                    // Backing up before installing means a later RestoreLicense for this ticket
                    // finds a local file and does not contact the server again. This works only if
                    // the device's target serial matches deviceSerial.
                    this.CreateLicenseBackup(myPath, ticketId, this._onlineDevice);

                    if (AuthFile.Exists(myPath))
                    {
                        try
                        {
                            // Install errors are ignored here. Write or backup errors fall to the
                            // catch below and show RestoreLicenseError.
                            this.InstallUpdateFile(myPath);
                        }
                        catch
                        {
                        }
                    }
                }
                catch
                {
                    ((IMessageServiceWithKeys)APEnvironment.MessageService).Information(Strings.RestoreLicenseError, "RestoreLicenseError");
                }
            }
            catch
            {
                ((IMessageServiceWithKeys)APEnvironment.MessageService).Information(Strings.ReloadLicenseFromServerError, "ReloadLicenseFromServerError");
            }
        }

        /// <summary>
        /// For example, a root folder under "C:\Program Files\..." is not a sandbox, so backups go
        /// to CommonApplicationData\&lt;ProductPathComponent&gt;\Licenses\&lt;ticketId&gt;. Any
        /// other root keeps them under &lt;root&gt;\Licenses\&lt;ticketId&gt;.
        /// </summary>
        internal string GetBackupFolderPath(string ticketId)
        {
            if (this.IsSandbox())
            {
                return Path.Combine(ComponentManager.Singleton.RootFolder, "Licenses", ticketId);
            }

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ((IEngine3)APEnvironment.Engine).OEMCustomization.ProductPathComponent, "Licenses", ticketId);
        }

        /// <summary>
        /// Returns false when the component root folder contains a drive letter followed by
        /// ":\Program Files" or ":\Program Files (x86)". The patterns are not anchored, so a match
        /// anywhere in the path counts. Every other location counts as a sandbox.
        /// </summary>
        private bool IsSandbox()
        {
            Regex regex4SandBox = new Regex("[a-zA-Z][:][\\\\](Program Files \\(x86\\))");
            if (regex4SandBox.IsMatch(ComponentManager.Singleton.RootFolder))
            {
                return false;
            }

            Regex regex4NonSandBox = new Regex("[a-zA-Z][:][\\\\](Program Files)");
            if (regex4NonSandBox.IsMatch(ComponentManager.Singleton.RootFolder))
            {
                return false;
            }

            return true;
        }

        //--------------- Over-Ridden Methods -------------

        public override string ToString()
        {
            return this._item.ToString();
        }

        #region ILicenseContainer3 Members
        /// <summary>
        /// Delegates to the helper, which removes unchecked license ids from each context and
        /// activates the rest context by context.
        /// </summary>
        public bool ActivateMixedTicket(IEnumerable<ILicenseActivationContext> activationContexts, IEnumerable<int> uncheckedLicenseIds)
        {
            return this._activationHelper.ActivateMixedTicket(this._onlineDevice, this._item, this, activationContexts, uncheckedLicenseIds);
        }

        public bool Activate(string stUrl, string stTicketId, IEnumerable<uint> firmCodes, IEnumerable<uint> licenseIds, IDictionary<string, IEnumerable<uint>> cmActIdToFirmCodes)
        {
            return this._activationHelper.Activate(this._onlineDevice, this._item, this, stUrl, stTicketId, firmCodes, licenseIds, cmActIdToFirmCodes);
        }

        public bool ReturnLicense(string stTicketId, uint nFirmCode, string stUrl, IEnumerable<uint> licenseIds)
        {
            return this._activationHelper.ReturnLicense(this._onlineDevice, this._item, stTicketId, nFirmCode, stUrl, licenseIds);
        }

        #endregion
        /// <summary>
        /// Stateless worker. Each method opens its own RTSCommunicationManager on the given device
        /// and disposes it before returning, so no device session is held between calls.
        /// </summary>
        private sealed class ActivationHelper
        {
            //--------------- Instance Methods ----------------
            public bool Activate(IOnlineDevice5 onlineDevice, DongleItem item, ILicenseContainer container, string stUrl, string stTicketId, IEnumerable<uint> firmCodes, IEnumerable<int> licenseIds)
            {
                // Returns true whenever ActivateRegularTicket returns. Any failure reaches the
                // caller only as an exception.
                using (RTSCommunicationManager comManager = new RTSCommunicationManager(onlineDevice))
                {
                    CmCommunicationManager cmComManager = new CmCommunicationManager(stUrl);
                    AutomaticRuntimeLicenseActivationPerformer.ActivateRegularTicket(
                        new TicketActivationDetails()
                        {
                            ContainerHandle = item.Handle,
                            ContainerSerial = item.SerialNumber,
                            TicketId = stTicketId,
                            LicenseIds = licenseIds,
                            FirmCodes = firmCodes
                        }, comManager, cmComManager, onlineDevice, container);
                }

                return true;
            }

            /// <summary>
            /// Same flow as the overload above, except that license ids go into LicenseIds2 and the
            /// activation-id-to-firm-code map is passed on as well.
            /// </summary>
            public bool Activate(IOnlineDevice5 onlineDevice, DongleItem item, ILicenseContainer container, string stUrl, string stTicketId, IEnumerable<uint> firmCodes, IEnumerable<uint> licenseIds, IDictionary<string, IEnumerable<uint>> cmActIdToFirmCodes)
            {
                using (RTSCommunicationManager comManager = new RTSCommunicationManager(onlineDevice))
                {
                    CmCommunicationManager cmComManager = new CmCommunicationManager(stUrl);
                    AutomaticRuntimeLicenseActivationPerformer.ActivateRegularTicket(
                        new TicketActivationDetails()
                        {
                            ContainerHandle = item.Handle,
                            ContainerSerial = item.SerialNumber,
                            TicketId = stTicketId,
                            LicenseIds2 = licenseIds,
                            FirmCodes = firmCodes,
                            ActIdToFirmCodes = cmActIdToFirmCodes
                        }, comManager, cmComManager, onlineDevice, container);
                }

                return true;
            }

            /// <summary>
            /// The device writes the context to a temporary file, which is copied over stFileName.
            /// The finally block then deletes the temporary file even when the copy fails.
            /// </summary>
            public void CreateContextFile(IOnlineDevice5 onlineDevice, long handle, IEnumerable<uint> firmCodes, string stFileName)
            {
                using (RTSCommunicationManager comManager = new RTSCommunicationManager(onlineDevice))
                {
                    string stTempFile = string.Empty;
                    try
                    {
                        bool bLoaded;
                        IEnumerable<uint> rejectedFirmCodes;
                        // Wrapping the firm codes in a HashSet removes duplicates. A null sequence
                        // throws ArgumentNullException here.
                        stTempFile = comManager.CreateContextFile(handle, new HashSet<uint>(firmCodes), out bLoaded, out rejectedFirmCodes);
                        AuthFile.Copy(stTempFile, stFileName, true);
                    }
                    finally
                    {
                        if (AuthFile.Exists(stTempFile))
                        {
                            AuthFile.Delete(stTempFile);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the device's loaded flag, not whether the call completed.
            /// </summary>
            public bool InstallUpdateFile(IOnlineDevice5 onlineDevice, long handle, string stFilename)
            {
                using (RTSCommunicationManager comManager = new RTSCommunicationManager(onlineDevice))
                {
                    bool bLoaded;
                    comManager.ActivateUpdatedContextFile(stFilename, handle, out bLoaded);
                    return bLoaded;
                }
            }

            /// <summary>
            /// Order matters here. Read the current context for the single firm code, send it to
            /// the server, and write the server's reply back to the device. Then read the context
            /// again and confirm it with the server. This overload confirms by firm code and
            /// license ids.
            /// </summary>
            public bool ReturnLicense(IOnlineDevice5 onlineDevice, DongleItem item, string stTicketId, uint nFirmCode, string stUrl, IEnumerable<int> licenseIds)
            {
                CmCommunicationManager cmComManager = new CmCommunicationManager(stUrl);
                string stFile;
                bool bLoaded;
                using (RTSCommunicationManager comManager = new RTSCommunicationManager(onlineDevice))
                {
                    IEnumerable<uint> rejectedFirmCodes;
                    stFile = comManager.CreateContextFile(item.Handle, new uint[] { nFirmCode }, out bLoaded, out rejectedFirmCodes);

                    if (AuthFile.Exists(stFile))
                    {
                        // The context file is read as ASCII before it is sent to the server.
                        string stContents = AuthFile.ReadAllText(stFile, Encoding.ASCII);
                        string newBoxContent;
                        cmComManager.ReturnLicense(stTicketId, nFirmCode, licenseIds.ToList(), stContents, out newBoxContent);
                        comManager.ActivateUpdatedContextFile(newBoxContent, item.Handle, out bLoaded);
                        stFile = comManager.CreateContextFile(item.Handle, new uint[] { nFirmCode }, out bLoaded, out rejectedFirmCodes);
                        if (AuthFile.Exists(stFile))
                        {
                            stContents = AuthFile.ReadAllText(stFile, Encoding.ASCII);
                            cmComManager.Confirm(stTicketId, nFirmCode, licenseIds.ToList(), stContents);
                        }

                        // Returns true once the first context file existed, whether or not the
                        // device loaded the reply or the confirmation step ran.
                        return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// Same return-and-confirm sequence as the int overload, but the confirmation
            /// identifies the container by its serial number and not by firm code and license ids.
            /// </summary>
            public bool ReturnLicense(IOnlineDevice5 onlineDevice, DongleItem item, string stTicketId, uint nFirmCode, string stUrl, IEnumerable<uint> licenseIds)
            {
                CmCommunicationManager cmComManager = new CmCommunicationManager(stUrl);
                string stFile;
                bool bLoaded;
                using (RTSCommunicationManager comManager = new RTSCommunicationManager(onlineDevice))
                {
                    IEnumerable<uint> rejectedFirmCodes;
                    stFile = comManager.CreateContextFile(item.Handle, new uint[] { nFirmCode }, out bLoaded, out rejectedFirmCodes);

                    if (AuthFile.Exists(stFile))
                    {
                        string stContents = AuthFile.ReadAllText(stFile, Encoding.ASCII);
                        string newBoxContent;
                        cmComManager.ReturnLicense(stTicketId, nFirmCode, licenseIds.ToList(), stContents, out newBoxContent);
                        comManager.ActivateUpdatedContextFile(newBoxContent, item.Handle, out bLoaded);
                        stFile = comManager.CreateContextFile(item.Handle, new uint[] { nFirmCode }, out bLoaded, out rejectedFirmCodes);
                        if (AuthFile.Exists(stFile))
                        {
                            stContents = AuthFile.ReadAllText(stFile, Encoding.ASCII);
                            cmComManager.Confirm(stTicketId, item.SerialNumber, stContents);
                        }

                        return true;
                    }

                    return false;
                }
            }
            /// <summary>
            /// Changes each caller-supplied context, because LicenseIds is replaced by the filtered
            /// list. For example, ids [1,2,3] with unchecked [2] become [1,3], and only those are
            /// activated. A context left with no ids is skipped, and the method always returns
            /// true.
            /// </summary>
            public bool ActivateMixedTicket(IOnlineDevice5 onlineDevice, DongleItem item, ILicenseContainer container, IEnumerable<ILicenseActivationContext> activationContexts, IEnumerable<int> uncheckedLicenseIds)
            {
                foreach (ILicenseActivationContext lac in activationContexts)
                {
                    IEnumerable<int> rmLics = lac.LicenseIds.Where(p => uncheckedLicenseIds.Any(x => x == p));
                    LList<int> licenses = new LList<int>(lac.LicenseIds);
                    int i = licenses.Count;
                    // Walking backwards keeps RemoveAt from shifting indexes that have not been
                    // visited yet.
                    while (i-- > 0)
                    {
                        if (rmLics.Contains(licenses[i]))
                        {
                            licenses.RemoveAt(i);
                        }
                    }

                    lac.LicenseIds = licenses;

                    if (lac.LicenseIds != null && lac.LicenseIds.Any())
                    {
                        HashSet<uint> firmCodes = new HashSet<uint>();
                        firmCodes.Add(lac.FirmCode);
                        // Each context is activated with its own URL, ticket and single firm code
                        // through the int-id Activate overload.
                        this.Activate(onlineDevice, item, container, lac.Url, lac.TicketId, firmCodes, lac.LicenseIds);
                    }
                }

                return true;
            }
        }

        #region ILicenseContainer3 Members

        /// <summary>
        /// An OEM-supplied function of (device, serial) wins when it is present, has that exact
        /// delegate type and returns a non-empty list. Otherwise the serial prefix decides. For
        /// example, "3-…" parses as 3 in IsHardDongle, which is below 128, so it gives UFC plus
        /// feature licenses. "130-…" parses as 130, which is not a hard dongle, so it gives UFC
        /// plus soft license. Any other prefix gives feature licenses plus soft license.
        /// </summary>
        public IEnumerable<uint> FirmCodes
        {
            get
            {
                if (((IEngine3)APEnvironment.Engine).OEMCustomization.HasValue("LicenseManager", "FirmCodesOnRTSContainer"))
                {
                    IEnumerable<uint> firmCodes = (((IEngine3)APEnvironment.Engine).OEMCustomization.GetValue("LicenseManager", "FirmCodesOnRTSContainer") as Func<object, string, IEnumerable<uint>>)?.Invoke(this._onlineDevice, this.SerialNumber) ?? Enumerable.Empty<uint>();
                    if (firmCodes != null)
                    {
                        if (firmCodes.Any())
                        {
                            return firmCodes;
                        }
                    }
                }

                if (this.SerialNumber.StartsWith("130-") || this.SerialNumber.StartsWith("3-"))
                {
                    bool errored;
                    if (this._item.IsHardDongle(out errored))
                    {
                        return new[] { LicenseHelper.FIRMCODE_3S_UFC, LicenseHelper.FIRMCODE_3S_FEATURE_LICENSES };
                    }

                    return new[] { LicenseHelper.FIRMCODE_3S_UFC, LicenseHelper.FIRMCODE_3S_SOFTLICENSE };
                }

                return new[] { LicenseHelper.FIRMCODE_3S_FEATURE_LICENSES, LicenseHelper.FIRMCODE_3S_SOFTLICENSE };
            }
        }
        #endregion
    }
}
