namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Result of checking a library title or company.
	/// </summary>
	public enum ELibraryPropertyCheckResult
	{
		Regular,
		Comma,
		BeginEndSpaces
	}
}
