namespace PELTELOR.ElreVia.LibManEditor
{
	/// <summary>
	/// Which repository a library is installed into.
	/// </summary>
	public enum EManagedLibraryScope
	{
		System,
		User
	}
}
