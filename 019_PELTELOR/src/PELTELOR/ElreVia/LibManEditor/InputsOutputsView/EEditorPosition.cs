
/*
 * Editor positions for the inputs and outputs view: Undefined and Hint.
 */
namespace PELTELOR.ElreVia.LibManEditor.InputsOutputsView
{
	public enum EEditorPosition
	{
		Undefined,
		Hint
	}
}
