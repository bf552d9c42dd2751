namespace PELTELOR.ElreVia.TaskEditor.Configuration.Actions
{
	/// <summary>
	/// A call that AddPOUsAction adds: the POU and the row it gets.
	/// </summary>
	internal sealed class PouToAdd
	{
		internal PouToAdd(int iIndex, string stName)
		{
			Index = iIndex;
			Name = stName;
		}

		internal int Index { get; private set; }

		internal string Name { get; private set; }
	}
}
