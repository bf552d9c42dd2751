/*
 * Adds an install overload that asks a delegate about overwriting, instead of taking a flag.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager7 : IManagedLibraryManager6
	{
		IManagedLibrary InstallLibrary(IManagedLibraryRepository repos, string stPath, QueryOverwriteDelegate queryOverwrite);
	}
}
