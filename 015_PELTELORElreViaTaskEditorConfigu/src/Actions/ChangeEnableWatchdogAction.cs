/*
 * An undoable switch of the task's watchdog flag. It stores the old and new values; Undo and Redo
 * pass one of them to the performer and return the position the performer gives back.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Changes the watchdog switch of the task.
	/// </summary>
	internal sealed class ChangeEnableWatchdogAction : TaskEditorAction
	{
		private readonly bool _old;
		private readonly bool _new;

		internal ChangeEnableWatchdogAction(bool oldValue, bool newValue, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_old = oldValue;
			_new = newValue;
		}

		public override object Undo()
		{
			return Performer.EnableWatchdogChangedUndoRedo(_old);
		}

		public override object Redo()
		{
			return Performer.EnableWatchdogChangedUndoRedo(_new);
		}
	}
}
