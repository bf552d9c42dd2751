/*
 * Represents a license server, identified only by its IP address, as a license container. Its
 * serial number and display name both come from the address. Every capability flag reports false,
 * and the handle is always zero. Activate with int license ids reports success without doing any
 * work. Return with int ids reports failure, and several operations are empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.LicenseManagement;
using LicenseManager.Properties;

namespace LicenseManager
{
    public class ServerLicenseContainer : ILicenseContainer3
    {
        /// <summary>
        /// The only state the container holds. It is non-null after construction and is the source
        /// of SerialNumber, DisplayName and ToString.
        /// </summary>
        private readonly IPAddress _address;

        public ServerLicenseContainer(IPAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException(nameof(address));
            }

            this._address = address;
        }

        #region ILicenseContainer Members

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
                return false;
            }
        }

        /// <summary>
        /// Uses the address text, so two containers for the same address show the same name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.SerialNumber;
            }
        }

        /// <summary>
        /// Returns true without using any argument, so callers see success for server containers.
        /// </summary>
        public bool Activate(string stUrl, string stTicketId, IEnumerable<UInt32> firmCodes,
            IEnumerable<Int32> licenseIds)
        {
            return true;
        }

        /// <summary>
        /// A fixed zero, since a server container carries no native handle.
        /// </summary>
        public Int64 Handle
        {
            get
            {
                return 0;
            }
        }

        public string SerialNumber
        {
            get
            {
                return this._address.ToString();
            }
        }

        public bool CanReturnLicense
        {
            get
            {
                return false;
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
                return false;
            }
        }

        public IEnumerable<UInt32> FirmCodes
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public void Blink()
        {
        }

        /// <summary>
        /// Prefixes the address with a localized resource string, so the list text differs from
        /// DisplayName.
        /// </summary>
        public override string ToString()
        {
            return Resources.ServerItem_Prefix + this._address.ToString();
        }

        public void CreateContextFile(IEnumerable<UInt32> firmCodes, string stFileName)
        {
        }

        /// <summary>
        /// Reports that no update file was installed, whatever the file name.
        /// </summary>
        public bool InstallUpdateFile(string stFilename)
        {
            return false;
        }

        /// <summary>
        /// Always reports failure for the int-id overload. The uint overload below throws instead.
        /// </summary>
        public bool ReturnLicense(string stTicketId, uint nFirmCode, string stUrl, IEnumerable<int> licenseIds)
        {
            return false;
        }

        public void CreateLicenseBackup(string lizensePath, string ticketId, IOnlineDevice device)
        {
            throw new NotImplementedException();
        }

        public void RestoreLicense(string deviceSerial, string ticketId)
        {
           
        }

        public bool ActivateMixedTicket(IEnumerable<ILicenseActivationContext> activationContexts, IEnumerable<Int32> uncheckedLicenseIds)
        {
            throw new NotImplementedException();
        }

        public bool Activate(
            string stUrl,
            string stTicketId,
            IEnumerable<UInt32> firmCodes,
            IEnumerable<UInt32> licenseIds,
            IDictionary<string, IEnumerable<UInt32>> cmActIdToFirmCodes)
        {
            throw new NotImplementedException();
        }

        public bool ReturnLicense(string stTicketId, uint nFirmCode, string stUrl, IEnumerable<uint> licenseIds)
        {
            throw new NotImplementedException();
        }

        #endregion ILicenseContainer Members
    }
}
