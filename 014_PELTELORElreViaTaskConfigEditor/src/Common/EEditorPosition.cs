namespace PELTELOR.ElreVia.TaskConfigEditor.Common
{
	/// <summary>
	/// A field of a tab of the task configuration editor. Cells (0xFF00) also carry their row in
	/// the upper 16 bits; buttons (low byte) carry none and take no focus after undo.
	/// </summary>
	internal enum EEditorPosition : uint
	{
		Undefined = 0,
		OnlineReset = 0x0001,
		AddEvent = 0x0002,
		RemoveEvent = 0x0003,
		ShowEventInfo = 0x0004,
		OpenEventFunction = 0x0005,
		Active = 0x0100,
		Function = 0x0200,
		PositionMask = 0xFFFF
	}
}
