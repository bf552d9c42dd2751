// Stand-in for the IDE's task object interfaces (PELTELOR.ElreVia.TaskConfig): one task below a task
// configuration.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.TaskConfig
{
    public interface ITaskObject : IObject
    {
        string Name { get; }
        string Priority { get; set; }
        KindOfTask KindOf { get; set; }
        /// <summary>A TIME/LTIME literal, an integer in IntervalUnit, or a constant.</summary>
        string Interval { get; set; }
        /// <summary>"ms" or "µs".</summary>
        string IntervalUnit { get; set; }
        string Event { get; set; }
        string ExternalEvent { get; set; }
        IWatchdog Watchdog { get; }
        IList<IPouObject> POUs { get; }
        Guid EventPOUGuid { get; }
        bool WithinSPSTimeSlicing { get; set; }
        /// <summary>A new call of that POU, not yet in POUs.</summary>
        IPouObject CreatePOU(string stName);
    }

    public interface ITaskObject2 : ITaskObject
    {
        bool Implicit { get; set; }
    }

    public interface ITaskObject4 : ITaskObject2
    {
        string ParentSynchronTask { get; set; }
    }

    public interface ITaskObject5 : ITaskObject4
    {
        string TaskGroup { get; set; }
        int Core { get; set; }
    }

    public interface ITaskObject6 : ITaskObject5
    {
        bool AllowEmpty { get; set; }
    }
}
