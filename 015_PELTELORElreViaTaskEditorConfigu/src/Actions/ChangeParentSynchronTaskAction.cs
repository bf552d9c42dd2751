/*
 * An undoable change of the task's parent task, kept as old and new strings. Both directions go
 * through the performer's ParentApplicationTaskChangedUndoRedo and return its result as the
 * position to focus.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Changes the parent task of the task.
	/// </summary>
	internal sealed class ChangeParentSynchronTaskAction : TaskEditorAction
	{
		private readonly string _old;
		private readonly string _new;

		internal ChangeParentSynchronTaskAction(string oldValue, string newValue, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_old = oldValue;
			_new = newValue;
		}

		public override object Undo()
		{
			return Performer.ParentApplicationTaskChangedUndoRedo(_old);
		}

		public override object Redo()
		{
			return Performer.ParentApplicationTaskChangedUndoRedo(_new);
		}
	}
}
