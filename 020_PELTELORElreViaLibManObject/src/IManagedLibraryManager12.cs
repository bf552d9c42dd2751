/*
 * Adds a test of whether a file path names a compiled library.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager12 : IManagedLibraryManager11
	{
		bool IsCompiledLibraryPath(string path);
	}
}
