// Stand-in for the IDE's plug-in description (PELTELOR.ElreVia.Core.Components): title, vendor and
// the licence the plug-in requires (LicenseProtectionData: "CodeMeter", firm code, product code,
// activation URL, activation mail, options...).
namespace PELTELOR.ElreVia.Core.Components
{
    public class PlugInInformation
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Company { get; set; }
        public string[] LicenseProtectionData { get; set; }
        public string[] AlternativeLicenseProtectionData { get; set; }
    }
}
