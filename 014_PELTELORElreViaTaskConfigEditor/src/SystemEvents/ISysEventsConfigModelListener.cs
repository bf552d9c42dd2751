using System.Windows.Forms;
using PELTELOR.ElreVia.TaskConfigEditor.Common;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// The system events tab as its controller sees it.
	/// </summary>
	internal interface ISysEventsConfigModelListener
	{
		void SetTableModel(EventModel model);
		void SelectNode(EventNode node);
		void FocusCell(int iRow, int iColumn);
		void SetVisible(EEditorPosition position, bool bVisible);
		void SetEnabled(EEditorPosition position, bool bEnabled);
		/// <summary>Shows a dialog of the controller modally over the tab.</summary>
		DialogResult ShowDialog(Form dialog);
	}
}
