namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// The contents of the installed libraries, collected for browsing.
	/// </summary>
	public interface ILibraryBrowser
	{
		IManagedLibrary[] Libraries { get; }

		/// <summary>
		/// The top-level nodes of the library, or null if they are not known.
		/// </summary>
		ILibraryBrowserNode[] GetNodes(IManagedLibrary library);
	}
}
