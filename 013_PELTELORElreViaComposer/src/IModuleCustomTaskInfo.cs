using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Information about a custom task that should be embedded in the target system.
    /// </summary>
	[Flags]
	public enum EModuleCustomTaskFlags
	{
		/// <summary>None set</summary>		
		None = 0,
		/// <summary>Watch dog monitoring set</summary>		
		WatchdogSet = 1,
	}
    /// <summary>
    /// Information about a custom task to be embedded in the target system, with priority, cycle
    /// interval and method to call.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleCustomTaskInfo
    {
        /// <summary>
        /// Priority of task
        /// </summary>
        byte Priority { get; }
        /// <summary>
        /// Cycle interval at which the task runs.
        /// </summary>
        TimeSpan Interval { get; }
        /// <summary>
        /// Name of the method that the task calls.
        /// </summary>
        string MethodName { get; }
        /// <summary>
        /// Additional Task Flags
        /// </summary>
		EModuleCustomTaskFlags Flags { get; }
    }
}
