using System;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
	/// <summary>
	/// The flags of a task's wTaskStatus on the device.
	/// </summary>
	[Flags]
	internal enum TaskStates : uint
	{
		TS_VALID = 0x0001,
		TS_PROCESSING = 0x0002,
		TS_SUSPENDED = 0x0004,
		TS_DELETED = 0x0008,
		TS_EXCEPTION = 0x0010,
		TS_DONTSCHEDULE = 0x0020,
		TS_MONITOR = 0x0040,
		TS_HALT_ON_BP = 0x0080
	}
}
