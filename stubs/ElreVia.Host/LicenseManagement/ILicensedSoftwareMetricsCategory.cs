// Stand-in for the IDE's category of licensed-software metrics (PELTELOR.ElreVia.LicenseManagement).
namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface ILicensedSoftwareMetricsCategory
    {
        string Name { get; }
    }
}
