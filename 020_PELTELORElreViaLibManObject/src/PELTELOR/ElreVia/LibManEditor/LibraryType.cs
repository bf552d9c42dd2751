namespace PELTELOR.ElreVia.LibManEditor
{
	/// <summary>
	/// Kind of library file behind a download URL; Auto reads an index at the URL.
	/// </summary>
	public enum LibraryType
	{
		Auto,
		Source,
		Binary,
		Compiled33,
		BinaryV3
	}
}
