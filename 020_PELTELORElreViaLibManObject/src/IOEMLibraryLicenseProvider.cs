namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;

	/// <summary>
	/// Licenses libraries of an OEM; registered by the OEM, none here.
	/// </summary>
	public interface IOEMLibraryLicenseProvider
	{
		void EncryptLicensePassword(string stLibraryTitle, byte[] password, out byte[] encryptedPassword, out IDictionary<string, string> keyValuePairs);
	}
}
