namespace PELTELOR.ElreVia.TaskConfigEditor.TaskGroups
{
	/// <summary>
	/// The tasks dragged from one task group to another.
	/// </summary>
	public class TaskDragDropDataObject
	{
		internal TaskDragDropDataObject(params TaskNode[] taskNodes)
		{
			TaskNodes = taskNodes;
		}

		internal TaskNode[] TaskNodes { get; private set; }
	}
}
