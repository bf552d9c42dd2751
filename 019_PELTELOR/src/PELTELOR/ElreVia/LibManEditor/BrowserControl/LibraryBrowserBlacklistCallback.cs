/*
 * Predicate over a library display name, used by the library browser.
 */
namespace PELTELOR.ElreVia.LibManEditor.BrowserControl
{
	public delegate bool LibraryBrowserBlacklistCallback(string stDisplayName);
}
