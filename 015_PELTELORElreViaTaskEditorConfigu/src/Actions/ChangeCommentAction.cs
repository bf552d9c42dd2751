/*
 * An undoable change of the comment on one call row. It keeps the row and both texts; undo writes
 * back the old text and redo writes the new one, each through the performer.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Changes the comment of a call of the task.
	/// </summary>
	internal sealed class ChangeCommentAction : TaskEditorAction
	{
		private readonly int _iWhichPOU;
		private readonly string _stOld;
		private readonly string _stNew;

		internal ChangeCommentAction(int iWhichPOU, string stOld, string stNew, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_iWhichPOU = iWhichPOU;
			_stOld = stOld;
			_stNew = stNew;
		}

		public override object Undo()
		{
			Performer.CommentChangedUndoRedo(_iWhichPOU, _stOld);
			// Both directions return the comment cell of the stored row, so the edited cell gets
			// focus.
			return EditorPositionBitshiftConstants.POUCell(_iWhichPOU, POUModel.COLUMN_COMMENT);
		}

		public override object Redo()
		{
			Performer.CommentChangedUndoRedo(_iWhichPOU, _stNew);
			return EditorPositionBitshiftConstants.POUCell(_iWhichPOU, POUModel.COLUMN_COMMENT);
		}
	}
}
