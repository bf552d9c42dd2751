namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	using PELTELOR.ElreVia.TaskConfig;

	/// <summary>
	/// Removes a call of the task; undo puts the same call back at its row.
	/// </summary>
	internal sealed class RemovePOUAction : TaskEditorAction
	{
		private readonly int _iWhichPOU;
		private readonly IPouObject _removedPou;

		internal RemovePOUAction(int iWhichPOU, IPouObject removedPou, ITaskConfigUndoRedoPerformer performer)
			: base(performer)
		{
			_iWhichPOU = iWhichPOU;
			_removedPou = removedPou;
		}

		public override object Undo()
		{
			Performer.InsertPOU(_iWhichPOU, _removedPou);
			return EditorPositionBitshiftConstants.POUCell(_iWhichPOU, POUModel.COLUMN_POU);
		}

		public override object Redo()
		{
			Performer.RemovePOURedo(_iWhichPOU);
			return EditorPositionBitshiftConstants.POUCell(_iWhichPOU > 0 ? _iWhichPOU - 1 : 0, POUModel.COLUMN_POU);
		}
	}
}
