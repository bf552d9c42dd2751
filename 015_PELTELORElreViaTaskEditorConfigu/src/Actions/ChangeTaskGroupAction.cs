/*
 * An undoable change of the task's group name. Undo gives the performer the old group and Redo
 * gives it the new one; each returns what the performer returns as the position to focus.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Changes the task group of the task.
	/// </summary>
	internal sealed class ChangeTaskGroupAction : TaskEditorAction
	{
		private readonly string _old;
		private readonly string _new;

		internal ChangeTaskGroupAction(string oldValue, string newValue, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_old = oldValue;
			_new = newValue;
		}

		public override object Undo()
		{
			return Performer.TaskGroupChangedUndoRedo(_old);
		}

		public override object Redo()
		{
			return Performer.TaskGroupChangedUndoRedo(_new);
		}
	}
}
