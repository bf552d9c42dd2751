/*
 * Exposes one local dongle, described by a CodeMeterDongleInfo, as a license container. Blinking,
 * creating context files, installing update files and returning licenses each open the dongle by
 * serial number inside a using block. Activation and return go through web communication managers,
 * each initialized with the server URL immediately before the call that uses it. Both Activate
 * overloads always add the fixed firm code 6000437 to the caller's firm codes. Failures reported
 * as error strings are turned into exceptions.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using PELTELOR.ElreVia.CodeMeter;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.LicenseManagement;
using PELTELOR.ElreVia.Utilities;
using LicenseManager.Properties;

namespace LicenseManager
{
    public class WorkstationLicenseContainer : ILicenseContainer3
    {
        /// <summary>
        /// The dongle description that every member reads. It is non-null after construction and
        /// never replaced.
        /// </summary>
        private readonly CodeMeterDongleInfo _dongleInfo;

        public WorkstationLicenseContainer(CodeMeterDongleInfo dongleInfo)
        {
            if (dongleInfo == null)
            {
                throw new ArgumentNullException(nameof(dongleInfo));
            }

            this._dongleInfo = dongleInfo;

            // The dongle ID becomes the handle when it parses as Int64; "12345" gives 12345, while
            // an empty or non-numeric ID gives 0.
            if (!Int64.TryParse(this._dongleInfo.ID, out Int64 handle))
            {
                handle = 0;
            }

            this.Handle = handle;

            // Captures the dongle's firm codes once, at construction. The five-argument Activate
            // later checks them for 6000437, so codes added to the dongle afterwards are not seen.
            this.FirmCodes = dongleInfo.FirmCodes;
        }

        #region ILicenseContainer Members

        public bool CanBlink
        {
            get
            {
                // Only a hard dongle can blink, and Blink returns early otherwise.
                return this._dongleInfo.IsHardDongle;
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
                return this._dongleInfo.DisplayName;
            }
        }

        public bool Activate(
            string stUrl,
            string stTicketId,
            IEnumerable<UInt32> firmCodes,
            IEnumerable<Int32> licenseIds)
        {
            // The HashSet drops duplicate firm codes, so adding 6000437 when the caller already
            // passed it leaves a single entry.
            var firmCodeIds = new HashSet<UInt32>(firmCodes);
            firmCodeIds.Add(6000437u);
            // Non-null licenseIds select ticket activation through the web manager, which must be
            // initialized with the URL first. Null licenseIds select a plain dongle update
            // instead.
            if (licenseIds != null)
            {
                CodeMeterWebCommunicationManager.Initialize(stUrl, LicenseHelper.GetTemporaryAbsoluteFilename);
                CodeMeterWebCommunicationManager.ActivateRegularTicketOnLocalDongle(stTicketId, firmCodeIds, licenseIds, this._dongleInfo);
            }
            else
            {
                string error = CodeMeterDongle.Update(stTicketId, stUrl, firmCodeIds, this._dongleInfo);
                if (!String.IsNullOrEmpty(error))
                {
                    // A non-empty error string from Update becomes an exception, so a false return
                    // never signals failure here.
                    throw new Exception(error);
                }
            }

            return true;
        }

        public void CreateContextFile(IEnumerable<UInt32> firmCodes, string stFileName)
        {
            using (var dongle = CodeMeterDongle.CreateBySerialNumber(this._dongleInfo.SerialNumber, true))
            {
                // Materializes the firm codes into an array, and the using block releases the
                // dongle once the file is written.
                dongle.CreateContextFile(firmCodes.ToArray(), stFileName);
            }
        }

        public Int64 Handle { get; private set; }

        public string SerialNumber
        {
            get
            {
                return this._dongleInfo.SerialNumber;
            }
        }

        public bool CanReturnLicense
        {
            get
            {
                return this._dongleInfo.IsHardDongle;
            }
        }

        public bool CanRestoreLicense
        {
            get
            {
                return false;
            }
        }

        public bool CanBorrowLicense
        {
            get
            {
                // Each read builds a new BorrowManager and lists the containers, so repeated reads
                // repeat that query. The result is true when at least one container is found.
                var borrowManager = new BorrowManager();
                var codeMeterContainers = borrowManager.ListAllCmContainers(BorrowLicenseDialog.BorrowClientIds, false, this);
                return codeMeterContainers.Any();
            }
        }

        public void Blink()
        {
            if (!CanBlink)
            {
                return;
            }

            // Any failure while opening or blinking is shown through the message service, not
            // thrown to the caller.
            try
            {
                using (var dongle = CodeMeterDongle.CreateBySerialNumber(this._dongleInfo.SerialNumber, true))
                {
                    dongle.Blink();
                }
            }
            catch (Exception exception)
            {
                APEnvironment.MessageService.Error(exception.Message, "ExceptionOnBlink");
            }
        }

        public override string ToString()
        {
            return Resources.DongleItem_Prefix + this._dongleInfo.DisplayName;
        }

        #endregion ILicenseContainer Members

        /// <summary>
        /// Opens the dongle by serial number for this one call and returns the dongle's own success
        /// flag.
        /// </summary>
        public bool InstallUpdateFile(string stFilename)
        {
            using (var dongle = CodeMeterDongle.CreateBySerialNumber(this._dongleInfo.SerialNumber, true))
            {
                return dongle.InstallUpdateFile(stFilename);
            }
        }

        [SuppressMessage(
            "Major Code Smell",
            "S112:General exceptions should never be thrown",
            Justification = "Reactivated legacy code.")]
        public bool ReturnLicense(string stTicketId, uint nFirmCode, string stUrl, IEnumerable<int> licenseIds)
        {
            string error = CodeMeterDongle.ReturnLicense(
                stTicketId,
                nFirmCode,
                stUrl,
                licenseIds.ToList(),
                this._dongleInfo);

            // A non-empty error string from the return call is raised as ApplicationException.
            // Otherwise the method reports true.
            if (!String.IsNullOrEmpty(error))
            {
                throw new ApplicationException(error);
            }

            return true;
        }

        public void CreateLicenseBackup(string licensePath, string ticketId, IOnlineDevice device)
        {
            throw new NotImplementedException();
        }

        public void RestoreLicense(string deviceSerial, string ticketId)
        {
            throw new NotImplementedException();
        }

        public bool ActivateMixedTicket(IEnumerable<ILicenseActivationContext> activationContexts,
            IEnumerable<Int32> uncheckedLicenseIds)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<UInt32> FirmCodes { get; private set; }

        public bool Activate(
            string stUrl,
            string stTicketId,
            IEnumerable<UInt32> firmCodes,
            IEnumerable<UInt32> licenseIds,
            IDictionary<string, IEnumerable<UInt32>> cmActIdToFirmCodes)
        {
            // Both collections are checked before the manager is initialized, so a null argument
            // fails without any network setup.
            if (licenseIds == null)
            {
                throw new ArgumentNullException(nameof(licenseIds));
            }

            if (cmActIdToFirmCodes == null)
            {
              throw new ArgumentNullException(nameof(cmActIdToFirmCodes));
            }

            // The same rule as the four-argument overload: the caller's codes, de-duplicated, plus
            // 6000437.
            var firmCodeIds = new HashSet<UInt32>(firmCodes) { 6000437u };
            PELTELOR.ElreVia.CodeMeter.Communication554.CodeMeterWebCommunicationManager554.Initialize(stUrl);
            PELTELOR.ElreVia.CodeMeter.Communication554.CodeMeterWebCommunicationManager554.ActivateTicket(
              this._dongleInfo, 
              stTicketId, 
              firmCodeIds,
              licenseIds, 
              cmActIdToFirmCodes,
              FirmCodes.Contains(6000437u));
            return true;
        }

        public bool ReturnLicense(string stTicketId, uint nFirmCode, string stUrl, IEnumerable<uint> licenseIds)
        {
            if (licenseIds == null)
            {
              throw new ArgumentNullException(nameof(licenseIds));
            }

            // Initialization with the URL must precede ReturnLicense. The single firm code is
            // wrapped in a one-element array.
            PELTELOR.ElreVia.CodeMeter.Communication554.CodeMeterWebCommunicationManager554.Initialize(stUrl);
            PELTELOR.ElreVia.CodeMeter.Communication554.CodeMeterWebCommunicationManager554.ReturnLicense(
              this._dongleInfo, 
              stTicketId, 
              new[] { nFirmCode }, 
              licenseIds, 
              null); //we don't want to return CodeMeterActIds

            return true;
        }
    }
}
