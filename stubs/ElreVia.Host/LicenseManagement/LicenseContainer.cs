// Stand-in for the IDE's container kind (PELTELOR.ElreVia.LicenseManagement). HardDongle (provider)
// is the Dongle that the selection wizard creates.
namespace PELTELOR.ElreVia.LicenseManagement
{
    public enum LicenseContainer
    {
        All,
        Dongle,
        SoftContainer,
        Server,
        CmLicense,
        License,
        HardDongle = Dongle
    }
}
