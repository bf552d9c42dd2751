/*
 * Adds a test of whether a given file path is a library path.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager13 : IManagedLibraryManager12
	{
		bool IsLibraryPath(string path);
	}
}
