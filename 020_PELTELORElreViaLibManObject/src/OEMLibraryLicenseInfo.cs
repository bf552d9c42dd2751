namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A library licensed by an OEM licence provider.
	/// </summary>
	internal class OEMLibraryLicenseInfo : ILibraryLicenseInfo
	{
		internal OEMLibraryLicenseInfo(string stDisplayName)
		{
			DisplayName = stDisplayName;
		}

		internal string DisplayName { get; }

		public string NoLicenseText => Strings.LibraryLicenseProtectionProviderException;
	}
}
