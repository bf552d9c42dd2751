using PELTELOR.ElreVia.LicenseManagement;

namespace LicenseManager
{
	internal static class LicenseInfoExtensions
	{
		/// <summary>
		/// The patch protection licence is not shown, like the dongles that carry it.
		/// </summary>
		internal static bool IsHiddenLicense( this ILicenseInfo license )
		{
			return license.ProductCode == LicenseHelper.PATCHPROTECTION_PRODUCTCODE
				&& ( license.FirmCode == 5000304u || license.FirmCode == 6000437u );
		}
	}
}
