/*
 * Editor positions for the library finder: Undefined and ShowOccurrences.
 */
namespace PELTELOR.ElreVia.LibManEditor.LibraryFinder
{
	public enum EEditorPosition
	{
		Undefined,
		ShowOccurrences,
	}
}
