/*
 * Named positions used by the add managed library listeners, with Undefined first.
 */
namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
    public enum EEditorPosition
    {
        Undefined,
        Ok,
        LibrarySelectionFixedVersion,
        LibrarySelectionByPlaceholder,
        LibraryRepository,
        ShowDetails
    }
}
