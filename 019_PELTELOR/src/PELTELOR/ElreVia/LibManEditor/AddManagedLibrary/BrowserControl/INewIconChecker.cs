/*
 * Interface with one parameterless method, CheckForNewIcons, that returns nothing.
 */
namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
	public interface INewIconChecker
	{
		void CheckForNewIcons();
	}
}
