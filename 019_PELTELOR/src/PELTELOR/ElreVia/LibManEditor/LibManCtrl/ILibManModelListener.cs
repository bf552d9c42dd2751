/*
 * Listener that exposes a Win32 window, toggles positions, sets the table model and frame cursor,
 * shows dialogs, selects nodes by item id and runs tree-modifying actions.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
	internal interface ILibManModelListener
	{
		IWin32Window Win32Window { get; }
		void SetVisible(EEditorPosition eEditorPosition, bool bVisible);
		void SetEnabled(EEditorPosition eEditorPosition, bool bEnable);
		void SetTableModel(LibraryTreeModel tableModel);
		void SetFrameCursor(Cursor cursor);
		DialogResult ShowDialog(Form dialog);

		void FocusLibraryTree();
		void SetSelectedNodes(long[] itemIds);

		void ExecuteLibraryTreeModifyingAction(System.Action action);

		void LibraryTreeSelectionChanged();
	}
}
