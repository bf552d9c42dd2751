namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using System;

	/// <summary>
	/// A field of the task editor. A POU cell also carries its row (bits 24 to 39) and its column
	/// (bits 48 to 55), see EditorPositionBitshiftConstants.
	/// </summary>
	[Flags]
	internal enum EEditorPosition : long
	{
		Undefined = 0,
		POUs = 1,
		Priority = 2,
		Event = 3,
		ExternalEvent = 4,
		Interval = 5,
		IntervalUnit = 6,
		Watchdog = 7,
		WatchdogTime = 8,
		WatchdogTimeUnit = 9,
		WatchdogSensitivity = 10,
		TaskGroup = 11,
		TaskType = 12,
		ParentSynchronTask = 13,
		TaskConfiguration = 14,
		AddPOUCall = 15,
		RemovePOUCall = 16,
		ChangePOUCall = 17,
		OpenPOU = 18,
		MovePOUCallUp = 19,
		MovePOUCallDown = 20,
		PositionMask = 0xFFFFFF
	}
}
