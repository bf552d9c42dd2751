/*
 * Listener that sets a tree table model, shows a hint and finalizes an editing action.
 */
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor
{
    internal interface ILibVersionSelectionModelListener
    {
        void SetTableModel(ITreeTableModel tableModel);

        void ShowHint(string stHint);

        void FinalizeEditingAction();
    }
}
