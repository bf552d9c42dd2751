/*
 * Two tree table model kinds that a parameter node can serve.
 */
namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters
{
    internal enum ENodeUsecases
    {
        LibraryParameterTreeTableModel,
        LibraryParameterExportTreeTableModel
    }
}
