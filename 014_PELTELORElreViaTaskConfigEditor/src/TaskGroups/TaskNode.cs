using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor.TaskGroups
{
	/// <summary>
	/// A task below its group in the task groups tab.
	/// </summary>
	public class TaskNode
	{
		internal TaskNode(ITaskObject task)
		{
			Task = task;
		}

		internal ITaskObject Task { get; private set; }

		public override string ToString()
		{
			return Task.Name;
		}
	}
}
