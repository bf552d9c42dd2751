/*
 * An undoable change of the watchdog sensitivity, held as old and new strings. Undo applies the
 * old value and Redo the new one through the performer, and each returns the performer's result as
 * the position to focus.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Changes the watchdog sensitivity of the task.
	/// </summary>
	internal sealed class ChangeWatchdogSensitivityAction : TaskEditorAction
	{
		private readonly string _old;
		private readonly string _new;

		internal ChangeWatchdogSensitivityAction(string oldValue, string newValue, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_old = oldValue;
			_new = newValue;
		}

		public override object Undo()
		{
			return Performer.WatchdogSensitivityChangedUndoRedo(_old);
		}

		public override object Redo()
		{
			return Performer.WatchdogSensitivityChangedUndoRedo(_new);
		}
	}
}
