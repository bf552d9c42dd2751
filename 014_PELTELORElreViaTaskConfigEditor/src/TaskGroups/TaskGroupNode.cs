using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor.TaskGroups
{
	/// <summary>
	/// A task group in the task groups tab.
	/// </summary>
	public class TaskGroupNode
	{
		internal TaskGroupNode(ITaskGroup taskGroup)
		{
			TaskGroup = taskGroup;
		}

		internal ITaskGroup TaskGroup { get; private set; }

		public override string ToString()
		{
			return TaskGroup.Groupname + " (" + new CoreItem(TaskGroup.Core) + ")";
		}
	}
}
