/*
 * Listener with a single call that sets the enabled state of one EEditorPosition.
 */
namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
    internal interface IAddManagedLibraryModelListener
    {
        void SetEnabled(EEditorPosition eEditorPosition, bool bEnable);
    }
}
