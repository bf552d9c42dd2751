// Stand-in for the IDE's licence-management interfaces (PELTELOR.ElreVia.LicenseManagement): one licence as the licence manager shows it.
using System;

namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface ILicenseInfo
    {
        string ActivationMail { get; }
        DateTime ActivationTime { get; }
        string ActivationUrl { get; }
        bool AllowNetwork { get; }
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
}
