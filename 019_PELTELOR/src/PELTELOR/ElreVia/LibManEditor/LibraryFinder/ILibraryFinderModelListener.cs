/*
 * Listener that sets the finder table model and toggles the enabled state per position.
 */
namespace PELTELOR.ElreVia.LibManEditor.LibraryFinder
{
    internal interface ILibraryFinderModelListener
    {
        void SetTableModel(LibraryFinderTreeTableModel tableModel);

        void SetEnabled(EEditorPosition eEditorPosition, bool bEnable);
    }
}
