/*
 * Declares the calls through which the controller drives the editor's view. They cover the option
 * lists and limits (task types, parent tasks, external events, groups, priority range, time
 * constraints), then the values of the task, then messages, enabling, visibility and focus for
 * single fields named by an EEditorPosition. TaskEditor implements every member, and most of its
 * Show and Set members fill controls inside Showing, so the filled values are not reported back to
 * the controller as user edits.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using System.Collections.Generic;
	using System.Windows.Forms;
	using PELTELOR.ElreVia.TaskConfig;

	/// <summary>
	/// The view of the task editor as the controller sees it: what it shows and which fields are
	/// enabled, visible or marked.
	/// </summary>
	internal interface ITaskConfigModelListener
	{
		void SetTableModel(POUModel model);
		void SetTaskTypes(List<CBTypeItem> taskTypes);
		void SetParentTasks(List<string> parentTasks);
		void SetExternalEvents(List<string> externalEvents);
		void SetTaskGroups(ITaskGroup[] taskGroups);
		void SetPriorityRange(int nMin, int nMax);
		void ApplyCycleTimeConstraints(uint uiMin, uint uiMax, uint uiModulo, bool bMicroseconds);
		void ApplyWatchDogConstraints(uint uiMin, uint uiMax, bool bExtendedWatchdog, bool bMicroseconds);
		void SetSystemTickMicroseconds(uint uiSystemTick);

		void ShowPriority(string stPriority);
		void ShowTaskType(KindOfTask kindOfTask, bool bExternalEventCycleTime);
		void ShowEvent(string stEvent);
		void ShowExternalEvent(string stExternalEvent);
		void ShowCyclicTaskInterval(string stInterval, string stUnit, bool bMicroseconds);
		void ShowParentApplicationTask(string stParentTask);
		void ShowWatchdogConfiguration(string stTime, string stTimeUnit, string stSensitivity, bool bMicroseconds);
		void ShowWatchdogSensitivity(string stSensitivity);
		void ShowWatchdogEnabled(bool bEnabled);
		void ShowTaskGroup(string stTaskGroup);
		/// <summary>
		/// Adds the group to the choices when it is missing, so a group not offered by the list can
		/// still be shown.
		/// </summary>
		void ForceTaskGroupDisplayable(string stTaskGroup);

		/// <summary>A null text clears the message of the field.</summary>
		void ShowErrorMessage(EEditorPosition position, string stMessage);
		/// <summary>
		/// In TaskEditor, errors and infos share one label per field; a null info clears only a
		/// non-error text, so a shown error stays.
		/// </summary>
		void ShowInfoMessage(EEditorPosition position, string stMessage);

		void SetEnabled(EEditorPosition position, bool bEnabled);
		void SetVisible(EEditorPosition position, bool bVisible);
		void SetFocus(EEditorPosition position);
		/// <summary>
		/// A row index into the POU table; TaskEditor ignores rows outside the table.
		/// </summary>
		void FocusCell(int iRow, int iColumn);
		void SetCursor(Cursor cursor);
	}
}
