namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Adds a call of a POU at the end of the task's calls (its row is iWhichPOU).
	/// </summary>
	internal sealed class AddPOUAction : TaskEditorAction
	{
		private readonly int _iWhichPOU;
		private readonly string _stPOUName;

		internal AddPOUAction(int iWhichPOU, string stPOUName, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_iWhichPOU = iWhichPOU;
			_stPOUName = stPOUName;
		}

		public override object Undo()
		{
			Performer.RemovePOURedo(_iWhichPOU);
			return EditorPositionBitshiftConstants.POUCell(_iWhichPOU > 0 ? _iWhichPOU - 1 : 0, POUModel.COLUMN_POU);
		}

		public override object Redo()
		{
			Performer.AddPOUCallRedo(_stPOUName);
			return EditorPositionBitshiftConstants.POUCell(_iWhichPOU, POUModel.COLUMN_POU);
		}
	}
}
