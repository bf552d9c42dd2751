/*
 * Adds licence needs: whether one is required, its firm and product codes, and a check.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using PELTELOR.ElreVia.ProjectInfoObject;

	public interface IManagedLibrary2 : IManagedLibrary
	{
		bool LicenseRequired { get; }

		bool GetRequiredLicenseInfo(out uint firmCode, out uint productCode);

		bool CheckLicense();
	}
}
