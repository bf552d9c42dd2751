using System.Collections;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>
	/// The task list of old archives; it is stored for compatibility only, the tasks themselves are
	/// the sub-objects of the task configuration.
	/// </summary>
	[TypeGuid("{60BFC6D0-98D3-41FE-9955-0083063C3738}")]
	[StorageVersion("3.3.0.0")]
	public class TaskList : GenericObject2
	{
		[DefaultSerialization("Tasks")]
		[StorageVersion("3.3.0.0")]
		private ArrayList _alTasks = new ArrayList();
	}
}
