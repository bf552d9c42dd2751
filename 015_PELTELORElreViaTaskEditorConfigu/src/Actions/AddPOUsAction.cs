namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	using System.Collections.Generic;

	/// <summary>
	/// Adds several calls at the end of the task's calls (dropped POUs); undo removes them from the
	/// last one back.
	/// </summary>
	internal sealed class AddPOUsAction : TaskEditorAction
	{
		private readonly List<PouToAdd> _pous;

		internal AddPOUsAction(List<PouToAdd> pous, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_pous = pous;
		}

		public override object Undo()
		{
			for (int i = _pous.Count - 1; i >= 0; i--)
				Performer.RemovePOURedo(_pous[i].Index);
			return EEditorPosition.POUs;
		}

		public override object Redo()
		{
			foreach (PouToAdd pou in _pous)
				Performer.AddPOUCallRedo(pou.Name);
			return EEditorPosition.POUs;
		}
	}
}
