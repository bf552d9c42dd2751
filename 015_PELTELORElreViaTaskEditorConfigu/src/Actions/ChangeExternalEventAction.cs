/*
 * An undoable change of the task's external event. Undo passes the old value to the performer and
 * Redo passes the new one; both return the performer's result as the position to focus.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Changes the external event of the task.
	/// </summary>
	internal sealed class ChangeExternalEventAction : TaskEditorAction
	{
		private readonly string _old;
		private readonly string _new;

		internal ChangeExternalEventAction(string oldValue, string newValue, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_old = oldValue;
			_new = newValue;
		}

		public override object Undo()
		{
			return Performer.ExternalEventChangedUndoRedo(_old);
		}

		public override object Redo()
		{
			return Performer.ExternalEventChangedUndoRedo(_new);
		}
	}
}
