namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// The licence a library needs.
	/// </summary>
	public interface ILibraryLicenseInfo
	{
		/// <summary>
		/// Text shown when the licence is missing.
		/// </summary>
		string NoLicenseText { get; }
	}
}
