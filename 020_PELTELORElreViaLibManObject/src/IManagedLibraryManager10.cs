/*
 * Adds a file path lookup that can select the compiled library file.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager10 : IManagedLibraryManager9
	{
		string GetFilePath(IManagedLibrary managedLibrary, bool compiled);
	}
}
