/*
 * An undoable move of one call between rows. Redo moves the call from the old row to the new one,
 * and undo moves it back from the new row to the old one.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Moves a call of the task to another row.
	/// </summary>
	internal sealed class MovePOUAction : TaskEditorAction
	{
		private readonly int _iPositionOld;
		private readonly int _iPositionNew;

		internal MovePOUAction(int iPositionOld, int iPositionNew, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_iPositionOld = iPositionOld;
			_iPositionNew = iPositionNew;
		}

		public override object Undo()
		{
			Performer.MovePOUUndoRedo(_iPositionNew, _iPositionOld);
			// Focus follows the moved call: undo returns the POU cell at the old row, and redo
			// returns the cell at the new row.
			return EditorPositionBitshiftConstants.POUCell(_iPositionOld, POUModel.COLUMN_POU);
		}

		public override object Redo()
		{
			Performer.MovePOUUndoRedo(_iPositionOld, _iPositionNew);
			return EditorPositionBitshiftConstants.POUCell(_iPositionNew, POUModel.COLUMN_POU);
		}
	}
}
