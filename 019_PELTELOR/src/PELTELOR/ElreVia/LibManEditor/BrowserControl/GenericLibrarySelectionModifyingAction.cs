/*
 * Parameterless void action that ILibraryBrowserModelListener.UpdateLibrarySelection receives.
 */
namespace PELTELOR.ElreVia.LibManEditor.BrowserControl
{
	public delegate void GenericLibrarySelectionModifyingAction();
}
