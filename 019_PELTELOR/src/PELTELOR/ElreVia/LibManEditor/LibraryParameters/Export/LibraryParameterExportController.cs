using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters.Export
{
    /// <summary>
    /// The choice of the parameter lists to export; all are checked at first, OK needs one.
    /// </summary>
    internal class LibraryParameterExportController : ILibraryParameterExportViewListener
    {
        private readonly ILibraryParameterExportModelListener _modelListener;
        private LibraryParameterExportTreeTableModel _model;

        internal LibraryParameterExportController(ILibraryParameterExportModelListener modelListener)
        {
            _modelListener = modelListener;
        }

        internal IEnumerable<LibraryParameterTreeTableModel.ListNode> CheckedLists => _model.CheckedLists;

        public void Initialize(IEnumerable<AbstractTreeTableNode> rootNodes)
        {
            _model = new LibraryParameterExportTreeTableModel(rootNodes);
            _modelListener.SetTableModel(_model);
            _modelListener.SetEnabled(EEditorPosition.Ok, CheckedLists.Any());
        }

        /// <summary>
        /// Checks the node if it is not checked, else unchecks it.
        /// </summary>
        internal void ToggleChecked(LibraryParameterExportTreeTableModel.ExportNode node)
        {
            node.SetValue(0, node.State != EThreeCheckedStates.Checked);
            _model.Changed();
            _modelListener.SetEnabled(EEditorPosition.Ok, CheckedLists.Any());
        }
    }
}
