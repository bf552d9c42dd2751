namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Marks a library that needs no licence.
	/// </summary>
	internal class EmptyLibraryLicenseInfo : ILibraryLicenseInfo
	{
		internal EmptyLibraryLicenseInfo(string stDisplayName)
		{
			DisplayName = stDisplayName;
		}

		internal string DisplayName { get; }

		public string NoLicenseText => string.Empty;
	}
}
