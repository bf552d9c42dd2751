/*
 * Holds one license entry read from a device by RTSCommunicationManager.ReadLicenses and exposes
 * it as ILicenseInfo. The device supplies only the name, company, firm code, product code, feature
 * map, state, activation URL and description. Every other member returns a fixed value: empty
 * mail, DateTime.MinValue times, zero counters, not an AP license and no quantity. Consumers
 * therefore never see activation dates, expiry or quantities for device licenses.
 */
using System.Linq;
using PELTELOR.ElreVia.CodeMeter;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    class LicenseItem : ILicenseInfo
    {
        internal LicenseItem()
        {
        }

        /// <summary>
        /// Values are stored as given; ReadLicenses passes uint.MaxValue or empty strings for
        /// fields the device did not supply.
        /// </summary>
        internal LicenseItem(string stName, string stCompany, uint nFirmCode, uint nProductCode, uint nFeatureMap,
            LicenseState state, string stActivationURL, string stDescription)
        {
            Name = stName;
            Company = stCompany;
            FirmCode = nFirmCode;
            ProductCode = nProductCode;
            FeatureMap = nFeatureMap;
            State = state;
            _stActivationURL = stActivationURL;
            Description = stDescription;
        }

        public string ActivationMail
        {
            get { return string.Empty; }
        }

        public System.DateTime ActivationTime
        {
            get { return System.DateTime.MinValue; }
        }

        public string ActivationUrl
        {
            get
            {
                // A null or empty stored URL is replaced by LicenseHelper.LICENSE_SERVER_3S only
                // when FirmCode is in LicenseHelper.FIRMCODES_3S; otherwise the stored value is
                // returned, even if it is empty.
                if (string.IsNullOrEmpty(_stActivationURL) && LicenseHelper.FIRMCODES_3S.Contains(FirmCode)) {
                    return LicenseHelper.LICENSE_SERVER_3S;
                }

                return _stActivationURL;
            }
        }

        public string Company
        {
            get;
        }

        public string Description
        {
            get;
        }

        public System.DateTime ExpirationTime
        {
            get { return System.DateTime.MinValue; }
        }

        public uint FeatureMap
        {
            get;
        }

        public uint FirmCode
        {
            get;
        }

        /// <summary>
        /// Always reports that no quantity is available: it returns false with zero and an empty
        /// addition.
        /// </summary>
        public bool GetQuantity(out uint nQuantity, out string stAddition)
        {
            nQuantity = 0;
            stAddition = string.Empty;
            return false;
        }

        public bool IsAPLicense
        {
            get { return false; }
        }

        public string Name
        {
            get;
        }

        public uint ProductCode
        {
            get;
        }

        public LicenseState State
        {
            get;
        }

        public uint UnitCounter
        {
            get { return 0; }
        }

        public uint UsagePeriod
        {
            get { return 0; }
        }

        private readonly string _stActivationURL;
    }
}
