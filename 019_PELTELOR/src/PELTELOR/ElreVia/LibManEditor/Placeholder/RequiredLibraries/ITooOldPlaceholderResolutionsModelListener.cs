/*
 * Declares the callbacks that receive a TooOldPlaceholderResolutionsTreeTableModel and end
 * editing.
 */
namespace PELTELOR.ElreVia.LibManEditor.Placeholder.RequiredLibraries {
    internal interface ITooOldPlaceholderResolutionsModelListener {
        void SetTableModel(TooOldPlaceholderResolutionsTreeTableModel tableModel);

        void EndEdit();
    }
}
