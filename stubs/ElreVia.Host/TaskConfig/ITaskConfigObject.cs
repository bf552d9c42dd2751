// Stand-in for the IDE's task configuration interfaces (PELTELOR.ElreVia.TaskConfig): the object below
// an application that holds its tasks; part 027's TaskConfigObject implements them.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.TaskConfig
{
    public interface ITaskConfigObject : IObject, ILanguageModelProvider
    {
        ITaskObject[] Tasks { get; }
        ITaskChecker Checker { get; }
    }

    public interface ITaskConfigObject2 : ITaskConfigObject
    {
        ITargetTaskInfo GetITargetTaskInfo();
        List<string> ExternalEvents { get; set; }
        bool AddExternalEvent(string stExternalEventName);
        bool RemoveExternalEvent(string stExternalEventName);
    }

    public interface ITaskConfigObject3 : ITaskConfigObject2
    {
        ITaskObject[] TasksNotExcludedFromBuild { get; }
        ITaskObject[] ParentSynchronTasks { get; }
    }

    public interface ITaskConfigObject4 : ITaskConfigObject3
    {
        /// <summary>A copy; assign the property to store changes.</summary>
        List<ISysEvent> SystemEventList { get; set; }
        bool UseTaskGroups { get; }
        int MaxCores { get; }
        int CoreBitsArrayBound { get; }
        ITaskGroup[] GetTaskGroups();
        void SetTaskGroups(ITaskGroup[] taskGroups);
        ITaskGroup GetTaskGroup(string stGroupname);
        ITaskGroup CreateTaskGroup();
    }

    public interface ITaskConfigObject5 : ITaskConfigObject4
    {
        bool MultiCore { get; }
        bool RegisterParentTasks(Guid[] parentTaskGuids, Guid guidDeviceApplication);
        bool UnregisterParentTasks();
        IList<Guid> ParentTasks { get; }
    }

    public interface ITaskConfigObject6 : ITaskConfigObject5
    {
        bool SupportNewParentSyncTaskType { get; }
    }

    public interface ITaskConfigObject7 : ITaskConfigObject6
    {
    }
}
