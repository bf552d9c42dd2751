namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	using PELTELOR.ElreVia.Core.Objects;

	/// <summary>
	/// Base of the undoable actions of the task editor: each does its change through the performer
	/// and returns the field to focus (an EEditorPosition).
	/// </summary>
	internal abstract class TaskEditorAction : IUndoableAction
	{
		protected TaskEditorAction(ITaskConfigUndoRedoPerformer performer)
		{
			Performer = performer;
		}

		protected ITaskConfigUndoRedoPerformer Performer { get; private set; }

		public virtual string Description { get { return string.Empty; } }

		public abstract object Undo();

		public abstract object Redo();

		public bool Merge(IUndoableAction action)
		{
			return false;
		}
	}
}
