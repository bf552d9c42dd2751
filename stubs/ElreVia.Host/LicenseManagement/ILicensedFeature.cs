// Stand-in for the IDE's licensed feature (PELTELOR.ElreVia.LicenseManagement): whether a feature
// that needs a licence is used (null: unknown).
namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface ILicensedFeature
    {
        bool? FeatureInUse { get; }
    }
}
