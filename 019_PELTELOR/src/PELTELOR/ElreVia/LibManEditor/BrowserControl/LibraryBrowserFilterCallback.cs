/*
 * Predicate over a managed library, given its manager and the expert mode flag.
 */
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.BrowserControl
{
	public delegate bool LibraryBrowserFilterCallback(
		IManagedLibrary managedLibrary,
		IManagedLibraryManager managedLibraryManager,
		bool bExpertMode);
}
