/*
 * Declares what the editor's view reports to the controller: setup, edits of single task fields,
 * actions on the POU call list, drag and drop, the input assistant and the undo and redo standard
 * commands. TaskEditor's SetObject calls Initialize and then Reload, and Reload calls
 * ApplyTaskConfigurationConstraints only when target info is found, then ShowTask. TaskEditor runs
 * user changes through its Apply, which stores the task after each one.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using System;
	using System.Windows.Forms;
	using PELTELOR.ElreVia.InputAssistant;
	using PELTELOR.ElreVia.TaskConfig;

	/// <summary>
	/// The controller of the task editor as the view sees it: what the user did.
	/// </summary>
	internal interface ITaskConfigViewListener
	{
		void Initialize(TaskEditor editor);
		void ApplyTaskConfigurationConstraints(ITargetTaskInfo10 targetTaskInfo, ITaskConfigObject7 tco);
		void ShowTask();
		string GetPriorityDescription(string stPriority);

		void PriorityChanged(string stPriority);
		void WatchdogSensitivityChanged(string stSensitivity);
		void EnableWatchdogChanged(bool bEnabled);
		void TaskGroupChanged(string stTaskGroup);
		/// <summary>
		/// Returns a bool, unlike most field changes; TaskEditor's Commit passes it nowhere.
		/// </summary>
		bool IntervalTimeChanged(string stInterval, string stUnit);
		bool WatchDogTimeChanged(string stInterval, string stUnit);
		void ExternalEventChanged(string stExternalEvent);
		void EventChanged(string stEvent);
		void TaskTypeChanged(KindOfTask eKindOfTask);
		void ParentApplicationTaskChanged(string stParentSynchronTask);
		void SelectEventVariable(IWin32Window owner);

		/// <summary>
		/// TaskEditor passes -1 and a null name when no row is selected.
		/// </summary>
		void POUSelectionChanged(int iWhichPOU, string stPOUName);
		void AddPOUCall(IWin32Window owner);
		void ChangePOUCall(IWin32Window owner, int iWhichPOU);
		void RemovePOU(int iWhichPOU);
		void MovePOUUp(int iWhichPOU);
		void MovePOUDown(int iWhichPOU);
		void OpenPOU(int iWhichPOU, string stPOUName);
		void PouNameChanged(string stPouName, int iWhichPou);
		void CommentChanged(string stComment, int iWhichPou);
		/// <summary>
		/// Called on both drag enter and drag over; the result becomes the drop effect shown to the
		/// user.
		/// </summary>
		DragDropEffects GetDragDropEffects(IDataObject dataObject);
		bool DragDrop(IDataObject dataObject);
		IInputAssistantCategory[] GetInputAssistantCategories();
		void InputAssistantCompleted(string stText);

		bool CanExecuteStandardCommand(Guid commandGuid);
		void ExecuteStandardCommand(Guid commandGuid);
	}
}
