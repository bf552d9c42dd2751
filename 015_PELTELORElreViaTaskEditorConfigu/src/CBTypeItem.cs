/*
 * Wraps a KindOfTask as an entry of the task type combo box. It shows a localized name and treats
 * entries as equal only when their kinds match.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using PELTELOR.ElreVia.TaskConfig;

	/// <summary>
	/// An entry of the task type box: a kind of task with its display text.
	/// </summary>
	internal class CBTypeItem
	{
		internal CBTypeItem(KindOfTask kindOfTask)
		{
			KindOfTask = kindOfTask;
		}

		internal KindOfTask KindOfTask { get; private set; }

		public override string ToString()
		{
			switch (KindOfTask)
			{
				case KindOfTask.Cyclic: return Strings.Get("KindCyclic");
				case KindOfTask.Freewheeling: return Strings.Get("KindFreewheeling");
				case KindOfTask.Event: return Strings.Get("KindEvent");
				case KindOfTask.External: return Strings.Get("KindExternal");
				case KindOfTask.Status: return Strings.Get("KindStatus");
				case KindOfTask.Application: return Strings.Get("KindApplication");
				// A kind without its own text falls back to the name of the enum member.
				default: return KindOfTask.ToString();
			}
		}

		public override bool Equals(object obj)
		{
			CBTypeItem other = obj as CBTypeItem;
			return other != null && other.KindOfTask == KindOfTask;
		}

		public override int GetHashCode()
		{
			// Hashing the kind matches Equals, so equal entries hash alike in collections.
			return KindOfTask.GetHashCode();
		}
	}
}
