using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor.TaskGroups
{
	/// <summary>
	/// The core of a task group: a core number or one of the symbolic cores (TaskGroupType).
	/// </summary>
	public class CoreItem
	{
		internal CoreItem(int nCore)
		{
			Core = nCore;
		}

		internal int Core { get; private set; }

		public override string ToString()
		{
			switch (Core)
			{
				case (int)TaskGroupType.AnyCore: return "Any core";
				case (int)TaskGroupType.UseTaskCore: return "Core of the task";
				case (int)TaskGroupType.UseParentCore: return "Core of the parent task";
				default: return "Core " + Core;
			}
		}

		public override bool Equals(object obj)
		{
			CoreItem other = obj as CoreItem;
			return other != null && other.Core == Core;
		}

		public override int GetHashCode()
		{
			return Core;
		}
	}
}
