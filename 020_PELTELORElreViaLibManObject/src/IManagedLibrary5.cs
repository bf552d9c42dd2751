namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibrary5 : IManagedLibrary2
	{
		/// <summary>
		/// The licence the library needs, or null.
		/// </summary>
		ILibraryLicenseInfo RequiredLicenseInfo { get; }

		bool GetRequiredLicenseInfo(out uint firmCode, out uint productCode, out string activationUrl, out string activationMail);
	}
}
