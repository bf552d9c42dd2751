/*
 * Adds a library browser overload that can restrict itself to newest versions.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using PELTELOR.ElreVia.Core;

	public interface IManagedLibraryManager11 : IManagedLibraryManager10
	{
		ILibraryBrowser GetLibraryBrowser(IProgressCallback callback, bool newestVersionsOnly);
	}
}
