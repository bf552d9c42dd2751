using System.IO;

namespace LicenseManager
{
	/// <summary>
	/// Constants and helpers shared by the licence manager's providers and dialogs.
	/// </summary>
	internal static class LicenseHelper
	{
		/// <summary>
		/// Product code of the patch protection licence (the same value as the device editor's).
		/// </summary>
		internal const uint PATCHPROTECTION_PRODUCTCODE = 13;

		private const string TEMP_DIRECTORY = "{1DDA4C30-5300-43F9-896B-D656AD766D59}";

		/// <summary>
		/// A path for a temporary licence file in the licence manager's own temp folder, which is
		/// created when missing.
		/// </summary>
		internal static string GetTemporaryAbsoluteFilename( string stFileName )
		{
			string stDirectory = Path.Combine( Path.GetTempPath(), "LicenseManager", TEMP_DIRECTORY );
			Directory.CreateDirectory( stDirectory );
			return Path.Combine( stDirectory, stFileName );
		}

		/// <summary>
		/// A device selection of an OEM that replaces the standard one; this IDE has none, so the
		/// standard device selection is used.
		/// </summary>
		internal static object GetCustomSelectDeviceProvider()
		{
			return null;
		}
	}
}
