/*
 * Declares the callbacks that receive a PlaceholderModel2 and enable or disable an editor
 * position.
 */
namespace PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog {
    internal interface IPlaceholderModelListener {
        void SetTableModel(PlaceholderModel2 tableModel);

        void SetEnabled(EEditorPosition eEditorPosition, bool bEnable);
    }
}
