/*
 * Editor positions for the library browser: Undefined and ExpertMode.
 */
namespace PELTELOR.ElreVia.LibManEditor.BrowserControl
{
	public enum EEditorPosition
	{
		Undefined,
		ExpertMode,
	}
}
