namespace PELTELOR.ElreVia.LibManObject
{
	public interface ILibraryLoader12 : ILibraryLoader9
	{
		/// <summary>
		/// Opens a library file as a temporary library project; returns the id to unload it with.
		/// </summary>
		string LoadTemporaryLibrary(IManagedLibrary library, string stPath, out IFileReference fileReference);

		void UnloadTemporaryLibrary(string stId);
	}
}
