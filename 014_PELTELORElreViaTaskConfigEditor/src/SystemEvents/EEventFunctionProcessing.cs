namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// What happens to the handler function when the function name of an event changes.
	/// </summary>
	internal enum EEventFunctionProcessing
	{
		/// <summary>Only the name of the event's handler changes.</summary>
		None,
		/// <summary>The old handler is renamed to the new name.</summary>
		Rename,
		/// <summary>A handler of the new name is created.</summary>
		CreateNew,
		/// <summary>The handler of the old name is removed (undo of CreateNew).</summary>
		DeleteOld
	}
}
