namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using PELTELOR.ElreVia.TaskConfig;

	/// <summary>
	/// Does the changes of the undoable actions of the task editor, forwards and back; the
	/// returned position is the field to focus afterwards.
	/// </summary>
	internal interface ITaskConfigUndoRedoPerformer
	{
		EEditorPosition PriorityChangedUndoRedo(string stPriority);
		EEditorPosition TaskGroupChangedUndoRedo(string stTaskGroup);
		EEditorPosition TaskTypeChangedUndoRedo(KindOfTask eKindOfTask);
		void IntervalTimeChangedUndoRedo(string stInterval, string stUnit);
		EEditorPosition EventChangedUndoRedo(string stEvent);
		EEditorPosition ExternalEventChangedUndoRedo(string stExternalEvent);
		EEditorPosition ParentApplicationTaskChangedUndoRedo(string stParentSynchronTask);
		EEditorPosition EnableWatchdogChangedUndoRedo(bool bEnabled);
		void WatchDogTimeChangedUndoRedo(string stInterval, string stUnit);
		EEditorPosition WatchdogSensitivityChangedUndoRedo(string stSensitivity);

		void MovePOUUndoRedo(int iPositionOld, int iPositionNew);
		void RemovePOURedo(int iWhichPOU);
		void InsertPOU(int iWhichPOU, IPouObject removedPou);
		IPouObject AddPOUCallRedo(string stPOUName);
		void ChangePOUCallUndoRedo(int iWhichPOU, string stPOUName);
		void CommentChangedUndoRedo(int iWhichPOU, string stComment);
	}
}
