/*
 * Describes what a device's task configuration may contain: task counts per task kind, priority
 * range, cycle and watchdog limits, cores, task groups, and system and external events. The
 * parameterless constructor sets permissive defaults. The constructor that takes target settings
 * runs it first, then overwrites each value the settings define through the Int and Bool helpers,
 * which keep the default when a setting has no string value. Lists are built from indexed settings
 * and replace the empty defaults, except the external events, which are appended to the default
 * list. All setters are private, so an instance keeps its values after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>
	/// The task limits of a device, read from its target settings (LocalTargetSettings). A setting
	/// the device does not give keeps the default of a device without target settings.
	/// </summary>
	public class NewTargetTaskInfo : ITargetTaskInfo10
	{
		/// <summary>
		/// Shared upper bound for the total task count and for each per-kind count when the device
		/// gives no limit.
		/// </summary>
		private const int DEFAULT_MAX_TASKS = 100;

		/// <summary>Limits of a device without target settings.</summary>
		public NewTargetTaskInfo()
		{
			MaxNumOfTasks = MaxIntervalTasks = MaxFreeTasks = MaxEventTasks = MaxStatusTasks = MaxExternalEvents = DEFAULT_MAX_TASKS;
			SupportInterval = SupportFreewheeling = SupportEvent = SupportStatus = SupportExternal = true;
			MinTaskPriority = 0;
			MaxTaskPriority = 31;
			CycleTimeMin = 1;
			// Survives the (int) and (uint) round trip in the target settings constructor
			// unchanged: int.MaxValue cast to int and back stays 2147483647.
			CycleTimeMax = int.MaxValue;
			SystemTick = string.Empty;
			WatchDogTimeMax = int.MaxValue;
			MaxWatchDogSensitivity = uint.MaxValue;
			// Left empty, so MultiCore is false for a device without target settings.
			MultiCoreCores = new List<int>();
			TaskGroups = new ITaskGroup[0];
			SystemEventList = new List<ISysEvent>();
			SystemEventLibraries = new List<string>();
			ExternalEvents = new List<IExternalEventInfo>();
			PriorityInfo = new Dictionary<string, string>();
		}

		/// <summary>
		/// Each setting is read with the value set by the default constructor as its fallback. A
		/// device that gives only MaxNumOfTasks = 16 gets 16 there and keeps 100 for every per-kind
		/// maximum.
		/// </summary>
		public NewTargetTaskInfo(ITargetSettings ts)
			: this()
		{
			TargetSettings = ts;
			MaxNumOfTasks = Int(LocalTargetSettings.MaxNumOfTasks, ts, MaxNumOfTasks);
			SupportInterval = Bool(LocalTargetSettings.SupportInterval, ts, SupportInterval);
			MaxIntervalTasks = Int(LocalTargetSettings.MaxIntervalTasks, ts, MaxIntervalTasks);
			SupportFreewheeling = Bool(LocalTargetSettings.SupportFreewheeling, ts, SupportFreewheeling);
			MaxFreeTasks = Int(LocalTargetSettings.MaxFreeTasks, ts, MaxFreeTasks);
			SupportEvent = Bool(LocalTargetSettings.SupportEvent, ts, SupportEvent);
			MaxEventTasks = Int(LocalTargetSettings.MaxEventTasks, ts, MaxEventTasks);
			SupportStatus = Bool(LocalTargetSettings.SupportStatus, ts, SupportStatus);
			MaxStatusTasks = Int(LocalTargetSettings.MaxStatusTasks, ts, MaxStatusTasks);
			SupportExternal = Bool(LocalTargetSettings.SupportExternal, ts, SupportExternal);
			MaxExternalEvents = Int(LocalTargetSettings.MaxExternalEvents, ts, MaxExternalEvents);
			MinTaskPriority = Int(LocalTargetSettings.MinTaskPriority, ts, MinTaskPriority);
			MaxTaskPriority = Int(LocalTargetSettings.MaxTaskPriority, ts, MaxTaskPriority);
			// The settings hold microseconds as int, so the current value is passed as an int
			// fallback and the result is cast back to uint.
			CycleTimeMin = (uint)Int(LocalTargetSettings.CycleTimeMinUs, ts, (int)CycleTimeMin);
			CycleTimeMax = (uint)Int(LocalTargetSettings.CycleTimeMaxUs, ts, (int)CycleTimeMax);
			SupportMicroseconds = Bool(LocalTargetSettings.SupportMicroseconds, ts, SupportMicroseconds);
			// A missing tick setting gives an empty string, matching the default, so SystemTick is
			// never null.
			SystemTick = LocalTargetSettings.SystemTick.GetStringValue(ts) ?? string.Empty;
			ProhibitDuplicatePriorities = Bool(LocalTargetSettings.ProhibitDuplicatePriorities, ts, false);
			WatchDogTimeMax = (uint)Int(LocalTargetSettings.WatchdogtimeMaxUs, ts, (int)WatchDogTimeMax);
			// Uses the same presence test as Int, but assigns the value directly to the long
			// property. When the setting is absent, the value stays uint.MaxValue.
			MaxWatchDogSensitivity = LocalTargetSettings.MaxWatchdogSensitivity.GetStringValue(ts) != null
				? LocalTargetSettings.MaxWatchdogSensitivity.GetIntValue(ts) : MaxWatchDogSensitivity;

			SupportMulticore = Bool(LocalTargetSettings.SupportMulticore, ts, false);
			List<int> cores = new List<int>();
			// Device cores come first, in the order of the indexed setting, and the three symbolic
			// entries follow. A device listing cores 0 and 1 yields five entries, and MultiCore is
			// true because only entries of 0 or more are counted.
			for (int i = 0; i < LocalTargetSettings.MultiCoreCores.GetCount(ts); i++)
				cores.Add(LocalTargetSettings.MultiCoreCores.GetIntValue(ts, i));
			// A task group may also sit on a symbolic core (e.g. the default group on any core).
			cores.AddRange(new[] { (int)TaskGroupType.AnyCore, (int)TaskGroupType.UseTaskCore, (int)TaskGroupType.UseParentCore });
			MultiCoreCores = cores;
			TaskGroupsEditable = Bool(LocalTargetSettings.TaskGroupsEditable, ts, false);

			// The first group of the device is its default group.
			List<ITaskGroup> groups = new List<ITaskGroup>();
			// The loop count comes from the group names, and the core of group i is read at the
			// same index from TaskGroupsCore. The third constructor argument is true only for i ==
			// 0; the fourth is always true.
			for (int i = 0; i < LocalTargetSettings.TaskGroupsGroupname.GetCount(ts); i++)
			{
				groups.Add(new TaskGroup(LocalTargetSettings.TaskGroupsGroupname.GetStringValue(ts, i),
					LocalTargetSettings.TaskGroupsCore.GetIntValue(ts, i), i == 0, true));
			}
			TaskGroups = groups.ToArray();

			List<ISysEvent> events = new List<ISysEvent>();
			// The event name list sets the count, and every other field is read at the same index.
			// Event i therefore combines the i-th entry of each Systemevent setting.
			for (int i = 0; i < LocalTargetSettings.SystemeventEventname.GetCount(ts); i++)
			{
				SysEvent se = new SysEvent();
				se.Eventname = LocalTargetSettings.SystemeventEventname.GetStringValue(ts, i);
				se.Description = LocalTargetSettings.SystemeventDescription.GetStringValue(ts, i);
				se.ComponentId = LocalTargetSettings.SystemeventComponentId.GetStringValue(ts, i);
				se.EventId = LocalTargetSettings.SystemeventEventId.GetStringValue(ts, i);
				se.ParameterId = LocalTargetSettings.SystemeventParameterId.GetStringValue(ts, i);
				se.ParameterVersion = LocalTargetSettings.SystemeventParameterVersion.GetStringValue(ts, i);
				se.ParameterStruct = LocalTargetSettings.SystemeventParameterStruct.GetStringValue(ts, i);
				events.Add(se);
			}
			SystemEventList = events;
			List<string> libraries = new List<string>();
			for (int i = 0; i < LocalTargetSettings.SystemeventsLibrary.GetCount(ts); i++)
				libraries.Add(LocalTargetSettings.SystemeventsLibrary.GetStringValue(ts, i));
			SystemEventLibraries = libraries;
			SupportExtendedWatchdog = Bool(LocalTargetSettings.SupportExtendedWatchdog, ts, false);
			bExternalEventCycleTime = Bool(LocalTargetSettings.ExternalEventCycletime, ts, false);
			// Appends to the list created by the default constructor instead of replacing it; each
			// entry is built from one string of the ExternalEvents setting.
			for (int i = 0; i < LocalTargetSettings.ExternalEvents.GetCount(ts); i++)
				ExternalEvents.Add(new ExternalEventInfo(LocalTargetSettings.ExternalEvents.GetStringValue(ts, i)));
		}

		public int MaxNumOfTasks { get; private set; }
		public bool SupportInterval { get; private set; }
		public int MaxIntervalTasks { get; private set; }
		public bool SupportFreewheeling { get; private set; }
		public int MaxFreeTasks { get; private set; }
		public bool SupportEvent { get; private set; }
		public int MaxEventTasks { get; private set; }
		public bool SupportStatus { get; private set; }
		public int MaxStatusTasks { get; private set; }
		public bool SupportExternal { get; private set; }
		public int MaxExternalEvents { get; private set; }
		public int MinTaskPriority { get; private set; }
		public int MaxTaskPriority { get; private set; }
		public uint CycleTimeMin { get; private set; }
		public uint CycleTimeMax { get; private set; }
		public uint CycleTimeModulo { get; private set; }
		public bool SupportMicroseconds { get; private set; }
		public string SystemTick { get; private set; }
		public bool ProhibitDuplicatePriorities { get; private set; }
		public long MaxWatchDogSensitivity { get; private set; }
		public ICollection<ISysEvent> SystemEventList { get; private set; }
		public ICollection<string> SystemEventLibraries { get; private set; }
		public uint WatchDogTimeMax { get; private set; }

		/// <summary>A device with more than one core; the symbolic cores (below 0) do not count.</summary>
		public bool MultiCore
		{
			// Computed on each read from MultiCoreCores, so it always reflects the list the
			// constructor built.
			get { return MultiCoreCores.Count(nCore => nCore >= 0) > 1; }
		}

		public bool SupportMulticore { get; private set; }
		public IList<int> MultiCoreCores { get; private set; }
		public ITaskGroup[] TaskGroups { get; private set; }
		public bool TaskGroupsEditable { get; private set; }
		public bool SupportNewParentSyncTaskType { get; private set; }
		public ITargetSettings TargetSettings { get; private set; }
		public bool SupportExtendedWatchdog { get; private set; }
		public bool bExternalEventCycleTime { get; private set; }
		public IList<IExternalEventInfo> ExternalEvents { get; private set; }
		public IDictionary<string, string> PriorityInfo { get; private set; }

		/// <summary>
		/// Presence is tested through the string value. A setting without one yields nDefault;
		/// otherwise the setting's integer value is returned.
		/// </summary>
		private static int Int(Core.TargetSettings.IRegisteredTargetSetting setting, ITargetSettings ts, int nDefault)
		{
			return setting.GetStringValue(ts) != null ? setting.GetIntValue(ts) : nDefault;
		}

		/// <summary>
		/// Uses the same presence test as Int and returns the setting's boolean value when it is
		/// present.
		/// </summary>
		private static bool Bool(Core.TargetSettings.IRegisteredTargetSetting setting, ITargetSettings ts, bool bDefault)
		{
			return setting.GetStringValue(ts) != null ? setting.GetBoolValue(ts) : bDefault;
		}
	}
}
