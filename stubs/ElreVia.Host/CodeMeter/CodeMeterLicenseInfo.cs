// Stand-in for the IDE's dongle wrapper (PELTELOR.ElreVia.CodeMeter): a licence read from a dongle.
// The stand-in runtime has no dongles, so none is ever read; the class carries the values given to it.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.CodeMeter
{
    public class CodeMeterLicenseInfo : ILicenseInfo2
    {
        public string ActivationMail { get; set; }
        public DateTime ActivationTime { get; set; }
        public string ActivationUrl { get; set; }
        public bool AllowNetwork { get; set; }
        public string Company { get; set; }
        public string Description { get; set; }
        public DateTime ExpirationTime { get; set; }
        public uint FeatureMap { get; set; }
        public uint FirmCode { get; set; }
        public IEnumerable<uint> FirmCodes => new[] { FirmCode };
        public bool IsAPLicense { get; set; }
        public string Name { get; set; }
        public uint ProductCode { get; set; }
        public LicenseState State { get; set; }
        public uint UnitCounter { get; set; }
        public uint UsagePeriod { get; set; }

        public bool GetQuantity(out uint nQuantity, out string stAddition)
        {
            nQuantity = 0;
            stAddition = string.Empty;
            return false;
        }
    }
}
