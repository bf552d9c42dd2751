/*
 * An undoable change of the task's event. Undo hands the old name to the performer and Redo hands
 * over the new one; each returns the performer's result as the position to focus.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Changes the event of the task.
	/// </summary>
	internal sealed class ChangeEventAction : TaskEditorAction
	{
		private readonly string _old;
		private readonly string _new;

		internal ChangeEventAction(string oldValue, string newValue, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_old = oldValue;
			_new = newValue;
		}

		public override object Undo()
		{
			return Performer.EventChangedUndoRedo(_old);
		}

		public override object Redo()
		{
			return Performer.EventChangedUndoRedo(_new);
		}
	}
}
