// Stand-in for the IDE's provider of a licensed feature (PELTELOR.ElreVia.LicenseManagement).
namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface ILicensedFeatureProvider
    {
        bool? FeatureInUse { get; }
    }
}
