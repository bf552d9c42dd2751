// Stand-in for the IDE's licensed-software metric (PELTELOR.ElreVia.LicenseManagement): one measured
// value, e.g. of one application.
namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface ILicensedSoftwareMetric : IDisplayableLicensedSoftwareMetricsItem
    {
    }
}
