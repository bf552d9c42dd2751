/*
 * An undoable change of the task's watchdog time. Both the value and the unit are stored as
 * strings for each state, so undo and redo restore them as a pair.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// Changes the watchdog time of the task: the value and its unit.
	/// </summary>
	internal sealed class ChangeWatchDogTimeAction : TaskEditorAction
	{
		private readonly string _stOld;
		private readonly string _stUnitOld;
		private readonly string _stNew;
		private readonly string _stUnitNew;
		/// <summary>
		/// Both Undo and Redo return the position given at construction, so the same field gets
		/// focus in both directions, whatever the performer returns.
		/// </summary>
		private readonly EEditorPosition _eActiveItem;

		internal ChangeWatchDogTimeAction(string stOld, string stUnitOld, string stNew, string stUnitNew, EEditorPosition eActiveItem, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_stOld = stOld;
			_stUnitOld = stUnitOld;
			_stNew = stNew;
			_stUnitNew = stUnitNew;
			_eActiveItem = eActiveItem;
		}

		public override object Undo()
		{
			Performer.WatchDogTimeChangedUndoRedo(_stOld, _stUnitOld);
			return _eActiveItem;
		}

		public override object Redo()
		{
			Performer.WatchDogTimeChangedUndoRedo(_stNew, _stUnitNew);
			return _eActiveItem;
		}
	}
}
