/*
 * An undoable change of the task's kind, stored as the KindOfTask values from before and after.
 * Undo and Redo each pass one of these to the performer's TaskTypeChangedUndoRedo and return its
 * result as the position to focus.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Changes the kind of the task.
	/// </summary>
	internal sealed class ChangeTaskTypeAction : TaskEditorAction
	{
		private readonly PELTELOR.ElreVia.TaskConfig.KindOfTask _old;
		private readonly PELTELOR.ElreVia.TaskConfig.KindOfTask _new;

		internal ChangeTaskTypeAction(PELTELOR.ElreVia.TaskConfig.KindOfTask oldValue, PELTELOR.ElreVia.TaskConfig.KindOfTask newValue, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_old = oldValue;
			_new = newValue;
		}

		public override object Undo()
		{
			return Performer.TaskTypeChangedUndoRedo(_old);
		}

		public override object Redo()
		{
			return Performer.TaskTypeChangedUndoRedo(_new);
		}
	}
}
