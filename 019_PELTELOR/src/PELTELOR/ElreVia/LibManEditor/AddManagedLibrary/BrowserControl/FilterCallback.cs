/*
 * Predicate over one managed library, passed by the browser control into each model it builds.
 */
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
	public delegate bool FilterCallback(IManagedLibrary library);
}
