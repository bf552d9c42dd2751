/*
 * Adapts license records to the LicenseManagement ILicenseInfo interface. LicenseInfoWrapper wraps
 * a CodeMeter-namespace ILicenseInfo, forwards most members to it, and converts the license state
 * and network flag. VirtualLicenseInfoWrapper wraps an ILicenseInfo that is already adapted. It
 * forwards everything except Name and Description, which it replaces with values fixed at
 * construction. This lets one underlying license appear under a different name and description.
 */
using System;
using PELTELOR.ElreVia.LicenseManagement;

namespace LicenseManager
{
    public class LicenseInfoWrapper : ILicenseInfo
    {
        /// <summary>
        /// The wrapped record. It is set once in the constructor and never null afterwards, so the
        /// getters below dereference it without checks.
        /// </summary>
        private readonly PELTELOR.ElreVia.CodeMeter.ILicenseInfo _coderMeterInfo;

        /// <summary>
        /// Rejects null at construction, so a null record fails here rather than at the first
        /// property read.
        /// </summary>
        public LicenseInfoWrapper(PELTELOR.ElreVia.CodeMeter.ILicenseInfo codeMeterInfo)
        {
            if (codeMeterInfo == null)
            {
                throw new ArgumentNullException(nameof(codeMeterInfo));
            }

            this._coderMeterInfo = codeMeterInfo;
        }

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
                // AllowNetwork exists only on the extended ILicenseInfo2 interface. A record that
                // implements just the base interface is reported as not allowing network use.
                var coderMeterInfo2 = this._coderMeterInfo as PELTELOR.ElreVia.CodeMeter.ILicenseInfo2;
                if (coderMeterInfo2 == null)
                {
                    return false;
                }

                return coderMeterInfo2.AllowNetwork;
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
                // Maps the CodeMeter state enum onto the LicenseManagement enum. Only lsValid and
                // lsGuard keep their meaning; every other value, including any added later,
                // becomes Invalid.
                switch (this._coderMeterInfo.State)
                {
                    case PELTELOR.ElreVia.CodeMeter.LicenseState.lsValid:
                        return LicenseState.Valid;
                    case PELTELOR.ElreVia.CodeMeter.LicenseState.lsGuard:
                        return LicenseState.Guard;
                    default:
                        return LicenseState.Invalid;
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

        /// <summary>
        /// Passes both out parameters straight through, so their values on a false return are
        /// whatever the wrapped record sets.
        /// </summary>
        public bool GetQuantity(out uint nQuantity, out string stAddition)
        {
            return this._coderMeterInfo.GetQuantity(out nQuantity, out stAddition);
        }

        #endregion
    }

  /// <summary>
  /// Presents another ILicenseInfo under a substitute name and description. All other members read
  /// live from the original on each access.
  /// </summary>
  internal class VirtualLicenseInfoWrapper : ILicenseInfo
  {
    private readonly ILicenseInfo _licInfoOriginal;
    private readonly string _stName;
    private readonly string _stDescription;

    /// <summary>
    /// No argument is checked. Name and Description return stName and stDescription exactly as
    /// given, null included.
    /// </summary>
    public VirtualLicenseInfoWrapper(ILicenseInfo licInfoOriginal, string stName, string stDescription)
    {
      this._licInfoOriginal = licInfoOriginal;
      this._stName = stName;
      this._stDescription = stDescription;
    }

    #region ILicenseInfo Members

    public string ActivationMail
    {
      get
      {
        return this._licInfoOriginal.ActivationMail;
      }
    }

    public DateTime ActivationTime
    {
      get
      {
        return this._licInfoOriginal.ActivationTime;
      }
    }

    public string ActivationUrl
    {
      get
      {
        return this._licInfoOriginal.ActivationUrl;
      }
    }

    public bool AllowNetwork
    {
      get 
      { 
        // The cast tests the wrapped object itself, not any object that object wraps in turn.
        // AllowNetwork is true only when the wrapped instance implements ILicenseInfo2 directly
        // and reports true.
        var coderMeterInfo2 = this._licInfoOriginal as PELTELOR.ElreVia.CodeMeter.ILicenseInfo2;
        if (coderMeterInfo2 == null)
        {
          return false;
        }

        return coderMeterInfo2.AllowNetwork;
      }
    }

    public string Company
    {
      get
      {
        return this._licInfoOriginal.Company;
      }
    }

    /// <summary>
    /// Returns the substitute text from the constructor instead of the original's description.
    /// </summary>
    public string Description
    {
      get
      {
        return this._stDescription;
      }
    }

    public DateTime ExpirationTime
    {
      get
      {
        return this._licInfoOriginal.ExpirationTime;
      }
    }

    public uint FeatureMap
    {
      get
      {
        return this._licInfoOriginal.FeatureMap;
      }
    }

    public uint FirmCode
    {
      get
      {
        return this._licInfoOriginal.FirmCode;
      }
    }

    public bool IsAPLicense
    {
      get
      {
        return this._licInfoOriginal.IsAPLicense;
      }
    }

    /// <summary>
    /// Returns the substitute name from the constructor instead of the original's name.
    /// </summary>
    public string Name
    {
      get
      {
        return this._stName;
      }
    }

    public uint ProductCode
    {
      get
      {
        return this._licInfoOriginal.ProductCode;
      }
    }

    /// <summary>
    /// No mapping is needed, because the original already exposes the LicenseManagement
    /// LicenseState.
    /// </summary>
    public LicenseState State
    {
      get
      {
        return this._licInfoOriginal.State;
      }
    }

    public uint UnitCounter
    {
      get
      {
        return this._licInfoOriginal.UnitCounter;
      }
    }

    public uint UsagePeriod
    {
      get
      {
        return this._licInfoOriginal.UsagePeriod;
      }
    }

    public bool GetQuantity(out uint nQuantity, out string stAddition)
    {
      return this._licInfoOriginal.GetQuantity(out nQuantity, out stAddition);
    }

    #endregion
  }
}
