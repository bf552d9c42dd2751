// Stand-in for the IDE's task limits of a target (PELTELOR.ElreVia.TaskConfig): what the device's
// target settings allow for tasks. Times ending in Us/without unit are microseconds.
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.TargetSettings;

namespace PELTELOR.ElreVia.TaskConfig
{
    public interface ITargetTaskInfo
    {
        int MaxNumOfTasks { get; }
        bool SupportInterval { get; }
        int MaxIntervalTasks { get; }
        bool SupportFreewheeling { get; }
        int MaxFreeTasks { get; }
        bool SupportEvent { get; }
        int MaxEventTasks { get; }
        bool SupportStatus { get; }
        int MaxStatusTasks { get; }
        bool SupportExternal { get; }
        int MaxExternalEvents { get; }
        int MinTaskPriority { get; }
        int MaxTaskPriority { get; }
        uint CycleTimeMin { get; }
        uint CycleTimeMax { get; }
        /// <summary>Intervals must be a multiple of this many ms; 0 for no check.</summary>
        uint CycleTimeModulo { get; }
        bool SupportMicroseconds { get; }
        /// <summary>A TIME/LTIME literal, empty when the target gives none.</summary>
        string SystemTick { get; }
        bool ProhibitDuplicatePriorities { get; }
        long MaxWatchDogSensitivity { get; }
    }

    public interface ITargetTaskInfo4 : ITargetTaskInfo
    {
        bool SupportExtendedWatchdog { get; }
    }

    public interface ITargetTaskInfo6 : ITargetTaskInfo4
    {
        ICollection<ISysEvent> SystemEventList { get; }
        ICollection<string> SystemEventLibraries { get; }
    }

    public interface ITargetTaskInfo7 : ITargetTaskInfo6
    {
        uint WatchDogTimeMax { get; }
    }

    public interface ITargetTaskInfo9 : ITargetTaskInfo7
    {
        bool MultiCore { get; }
    }

    public interface ITargetTaskInfo10 : ITargetTaskInfo9
    {
        bool SupportMulticore { get; }
        IList<int> MultiCoreCores { get; }
        ITaskGroup[] TaskGroups { get; }
        bool TaskGroupsEditable { get; }
        bool SupportNewParentSyncTaskType { get; }
        ITargetSettings TargetSettings { get; }
        /// <summary>External event tasks have a cycle time too.</summary>
        bool bExternalEventCycleTime { get; }
        /// <summary>The external events the device offers.</summary>
        IList<IExternalEventInfo> ExternalEvents { get; }
        /// <summary>Descriptions of priorities, keyed "priority-N".</summary>
        IDictionary<string, string> PriorityInfo { get; }
    }
}
