// Stand-in for the IDE's dongle wrapper (PELTELOR.ElreVia.CodeMeter): one licence as the dongle runtime reports it.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.CodeMeter
{
    public interface ILicenseInfo
    {
        string ActivationMail { get; }
        DateTime ActivationTime { get; }
        string ActivationUrl { get; }
        string Company { get; }
        string Description { get; }
        DateTime ExpirationTime { get; }
        uint FeatureMap { get; }
        uint FirmCode { get; }
        bool IsAPLicense { get; }
        string Name { get; }
        uint ProductCode { get; }
        LicenseState State { get; }
        uint UnitCounter { get; }
        uint UsagePeriod { get; }
        bool GetQuantity(out uint nQuantity, out string stAddition);
    }

    /// <summary>A licence that may be used over the network and is satisfied by any of several firm codes.</summary>
    public interface ILicenseInfo2 : ILicenseInfo
    {
        bool AllowNetwork { get; }
        IEnumerable<uint> FirmCodes { get; }
    }
}
