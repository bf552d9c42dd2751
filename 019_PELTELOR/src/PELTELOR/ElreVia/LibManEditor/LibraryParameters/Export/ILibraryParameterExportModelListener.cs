/*
 * Export listener that sets the export table model and toggles the enabled state.
 */
namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters.Export
{
    internal interface ILibraryParameterExportModelListener
    {
        void SetTableModel(LibraryParameterExportTreeTableModel tableModel);

        void SetEnabled(EEditorPosition eEditorPosition, bool bEnable);
    }
}
