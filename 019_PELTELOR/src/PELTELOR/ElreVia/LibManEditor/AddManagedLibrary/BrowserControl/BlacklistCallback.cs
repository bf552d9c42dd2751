/*
 * Predicate over a library display name, passed by the browser control into each model it builds.
 */
namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
	public delegate bool BlacklistCallback(string stDisplayName);
}
