/*
 * An undoable replacement of the POU called in one row of the task's calls. Undo puts the old name
 * back and redo sets the new one, both through the performer.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Changes the POU that a call of the task calls.
	/// </summary>
	internal sealed class ChangePOUAction : TaskEditorAction
	{
		private readonly int _iWhichPOU;
		private readonly string _stOld;
		private readonly string _stNew;

		internal ChangePOUAction(int iWhichPOU, string stOld, string stNew, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_iWhichPOU = iWhichPOU;
			_stOld = stOld;
			_stNew = stNew;
		}

		public override object Undo()
		{
			Performer.ChangePOUCallUndoRedo(_iWhichPOU, _stOld);
			// Both directions return the POU column cell of the stored row, so focus lands on the
			// changed call.
			return EditorPositionBitshiftConstants.POUCell(_iWhichPOU, POUModel.COLUMN_POU);
		}

		public override object Redo()
		{
			Performer.ChangePOUCallUndoRedo(_iWhichPOU, _stNew);
			return EditorPositionBitshiftConstants.POUCell(_iWhichPOU, POUModel.COLUMN_POU);
		}
	}
}
