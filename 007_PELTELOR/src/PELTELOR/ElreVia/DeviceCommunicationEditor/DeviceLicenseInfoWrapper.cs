/*
 * Adapts a license-info object from the ElreVia.CodeMeter namespace to the LicenseManagement
 * ILicenseInfo interface, so device licenses can be shown beside other licenses. Most members pass
 * straight through to the wrapped object. The exceptions are AllowNetwork, which needs the
 * extended interface, and State, which maps between the two LicenseState enums.
 */
namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System;
    using PELTELOR.ElreVia.LicenseManagement;

    [System.Diagnostics.DebuggerDisplay("Name: {Name}, ProductCode: {ProductCode}, FeatureMap: {FeatureMap}")]
    public class DeviceLicenseInfoWrapper : ILicenseInfo
    {
        private readonly CodeMeter.ILicenseInfo _coderMeterInfo;

        /// <exception cref="ArgumentNullException" />
        public DeviceLicenseInfoWrapper(CodeMeter.ILicenseInfo codeMeterInfo)
        {
            // A null source is rejected here so that no member needs its own null check.
            if (codeMeterInfo == null)
            {
                throw new ArgumentNullException("codeMeterInfo");
            }

            this._coderMeterInfo = codeMeterInfo;
        }

        //--------------- Interface Implementations -------

        #region ILicenseInfo Members

        public string ActivationMail
        {
            get
            {
                return this._coderMeterInfo.ActivationMail;
            }
        }

        public DateTime ActivationTime
        {
            get
            {
                return this._coderMeterInfo.ActivationTime;
            }
        }

        public string ActivationUrl
        {
            get
            {
                return this._coderMeterInfo.ActivationUrl;
            }
        }

        public bool AllowNetwork
        {
            get
            {
                // Objects that do not implement ILicenseInfo2 report no network use.
                return (this._coderMeterInfo as CodeMeter.ILicenseInfo2)?.AllowNetwork ?? false;
            }
        }

        public string Company
        {
            get
            {
                return this._coderMeterInfo.Company;
            }
        }

        public string Description
        {
            get
            {
                return this._coderMeterInfo.Description;
            }
        }

        public DateTime ExpirationTime
        {
            get
            {
                return this._coderMeterInfo.ExpirationTime;
            }
        }

        public uint FeatureMap
        {
            get
            {
                return this._coderMeterInfo.FeatureMap;
            }
        }

        public uint FirmCode
        {
            get
            {
                return this._coderMeterInfo.FirmCode;
            }
        }

        public bool IsAPLicense
        {
            get
            {
                return this._coderMeterInfo.IsAPLicense;
            }
        }

        public string Name
        {
            get
            {
                return this._coderMeterInfo.Name;
            }
        }

        public uint ProductCode
        {
            get
            {
                return this._coderMeterInfo.ProductCode;
            }
        }

        public LicenseState State
        {
            get
            {
                // Only Valid and Processing have direct counterparts, and Processing is shown as
                // Testing. Every other state, including ones added later to the source enum, is
                // reported as Disabled.
                switch (this._coderMeterInfo.State)
                {
                    case CodeMeter.LicenseState.Valid: return LicenseState.Valid;
                    case CodeMeter.LicenseState.Processing: return LicenseState.Testing;
                    default: return LicenseState.Disabled;
                }
            }
        }

        public uint UnitCounter
        {
            get
            {
                return this._coderMeterInfo.UnitCounter;
            }
        }

        public uint UsagePeriod
        {
            get
            {
                return this._coderMeterInfo.UsagePeriod;
            }
        }

        public bool GetQuantity(out uint nQuantity, out string stAddition)
        {
            // Forwards both out values and the result unchanged.
            return this._coderMeterInfo.GetQuantity(out nQuantity, out stAddition);
        }

        #endregion
    }
}
