/*
 * An undoable change of the task's priority, kept as old and new strings rather than numbers. Undo
 * and Redo pass one of them to the performer and return its result.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Changes the priority of the task.
	/// </summary>
	internal sealed class ChangePriorityAction : TaskEditorAction
	{
		private readonly string _old;
		private readonly string _new;

		internal ChangePriorityAction(string oldValue, string newValue, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_old = oldValue;
			_new = newValue;
		}

		public override object Undo()
		{
			return Performer.PriorityChangedUndoRedo(_old);
		}

		public override object Redo()
		{
			return Performer.PriorityChangedUndoRedo(_new);
		}
	}
}
