using System.Drawing;

namespace LicenseManager
{
	/// <summary>
	/// Lets an OEM replace the selection wizard's pictures; null keeps the built-in one.
	/// </summary>
	public interface ILicenseSelectionImageProvider
	{
		Image GetImage( LicenseSelectionImage imageKind );
	}
}
