/*
 * Download listener: sets the table model, toggles enabled and visible state per position, reports
 * progress as one value or as a value within a range, and brings a node into view.
 */
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor
{
    internal interface ILibraryDownloadModelListener
    {
        void SetTableModel(LibraryDownloadTreeModel tableModel);

        void SetEnabled(EEditorPosition eEditorPosition, bool bEnable);

        void SetVisible(EEditorPosition eEditorPosition, bool bVisible);

        void TaskProgress(int iProgress);

        void TaskProgress(int iValue, int iMinimum, int iMaximum);

        void EnsureVisible(ITreeTableNode node);
    }
}
