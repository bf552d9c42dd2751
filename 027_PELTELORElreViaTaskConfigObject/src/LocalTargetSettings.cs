/*
 * Exposes the runtime's target settings to the task configuration as static read-only properties,
 * each resolved by a backslash-separated path through
 * APEnvironment.TargetSettingsProvider.GetSetting. Nothing is cached: every property access runs a
 * fresh lookup, so callers always see what the provider currently returns. Most paths sit under
 * "taskconfiguration". A few sit under "runtime_identification" or "runtime_features". One path
 * comes from a compiler constant instead of a literal.
 */
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.LanguageModel;

using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.TargetSettings;

using PELTELOR.ElreVia.Core.Components;

using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Compiler;
namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>
	/// The TypeGuid attribute gives the class a fixed type identity, and the class implements
	/// ITargetSettingsUser. It only holds static accessors and keeps no instance state.
	/// </summary>
	[TypeGuid( "{CBADA82F-3CDB-464E-B6FB-097470A73089}" )]
	internal class LocalTargetSettings : ITargetSettingsUser
	{

		/// <summary>
		/// The only setting read from the "runtime_identification" branch. Like every other
		/// property here, it returns the registered setting object, not its value, so callers still
		/// read the value from the returned IRegisteredTargetSetting.
		/// </summary>
		internal static IRegisteredTargetSetting RuntimeVersion
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "runtime_identification\\version" );
			}
		}

		/// <summary>
		/// This setting and SimpleCycle are read from "runtime_features" rather than
		/// "taskconfiguration", so renaming the task configuration branch does not affect them.
		/// </summary>
		internal static IRegisteredTargetSetting CycleControlInIec
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "runtime_features\\cycle_control_in_iec" );
			}
		}

		internal static IRegisteredTargetSetting SimpleCycle
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "runtime_features\\simple_cycle" );
			}
		}

		/// <summary>
		/// From here on, most flags and limits are direct children of "taskconfiguration". Their
		/// property names mirror the last path segment, so a new setting follows the same one-line
		/// pattern.
		/// </summary>
		internal static IRegisteredTargetSetting SupportProfiling
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\supportprofiling" );
			}
		}

		/// <summary>
		/// Unlike its neighbours, this path is not a literal but CGConstants.TRG_BYTESUPPORT. The
		/// key therefore stays in step with whatever the compiler side defines.
		/// </summary>
		internal static IRegisteredTargetSetting ByteSupport
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( CGConstants.TRG_BYTESUPPORT );
			}
		}

		internal static IRegisteredTargetSetting SupportMicroseconds
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\supportmicroseconds" );
			}
		}

		internal static IRegisteredTargetSetting SupportFreewheeling
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\supportfreewheeling" );
			}
		}

		internal static IRegisteredTargetSetting SupportInterval
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\supportinterval" );
			}
		}

		internal static IRegisteredTargetSetting SupportExternal
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\supportexternal" );
			}
		}

		internal static IRegisteredTargetSetting SupportEvent
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\supportevent" );
			}
		}

		internal static IRegisteredTargetSetting SupportExtendedWatchdog
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\supportextendedwatchdog" );
			}
		}

		/// <summary>
		/// The path is "taskconfiguration\watchdogtimemax_us", with the underscore suffix kept
		/// exactly. GetSetting is keyed by the exact string, so the spelling must match the
		/// registered setting.
		/// </summary>
		internal static IRegisteredTargetSetting WatchdogtimeMaxUs
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\watchdogtimemax_us" );
			}
		}

		internal static IRegisteredTargetSetting MaxWatchdogSensitivity
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\maxwatchdogsensitivity" );
			}
		}

		internal static IRegisteredTargetSetting SupportStatus
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\supportstatus" );
			}
		}

		/// <summary>
		/// This group of "max..." settings, through MaxFreeTasks, are sibling keys directly under
		/// "taskconfiguration", one per kind of limit.
		/// </summary>
		internal static IRegisteredTargetSetting MaxNumOfTasks
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\maxnumoftasks" );
			}
		}

		internal static IRegisteredTargetSetting MaxEventTasks
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\maxeventtasks" );
			}
		}

		internal static IRegisteredTargetSetting MaxStatusTasks
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\maxstatustasks" );
			}
		}

		internal static IRegisteredTargetSetting MaxIntervalTasks
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\maxintervaltasks" );
			}
		}

		internal static IRegisteredTargetSetting MaxExternalEvents
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\maxexternalevents" );
			}
		}

		internal static IRegisteredTargetSetting MaxFreeTasks
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\maxfreetasks" );
			}
		}

		/// <summary>
		/// This reads the top-level "taskconfiguration\defaulttaskpriority".
		/// ApplicationTasksDefaultTaskPriority below reads a separate key with the same leaf name
		/// under "applicationtasks", so the two are not interchangeable.
		/// </summary>
		internal static IRegisteredTargetSetting DefaultTaskPriority
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\defaulttaskpriority" );
			}
		}

		internal static IRegisteredTargetSetting MinTaskPriority
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\mintaskpriority" );
			}
		}

		internal static IRegisteredTargetSetting MaxTaskPriority
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\maxtaskpriority" );
			}
		}

		/// <summary>
		/// This is the top-level "cycletimedefault". ApplicationTasksCycleTimeDefault reads its own
		/// copy under "applicationtasks".
		/// </summary>
		internal static IRegisteredTargetSetting CycleTimeDefault
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\cycletimedefault" );
			}
		}

		internal static IRegisteredTargetSetting ExternalEventCycletime
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\externaleventcycletime" );
			}
		}

		internal static IRegisteredTargetSetting CycleTimeMinUs
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\cycletimemin_us" );
			}
		}

		internal static IRegisteredTargetSetting CycleTimeMaxUs
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\cycletimemax_us" );
			}
		}

		internal static IRegisteredTargetSetting SystemTick
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\systemtick" );
			}
		}

		internal static IRegisteredTargetSetting TimeSlicePlcPercent
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\timesliceplc_percent" );
			}
		}

		/// <summary>
		/// The key uses hyphens ("prohibit-duplicate-priorities") where the keys above use none or
		/// underscores. The string must be kept verbatim.
		/// </summary>
		internal static IRegisteredTargetSetting ProhibitDuplicatePriorities
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\prohibit-duplicate-priorities" );
			}
		}

		/// <summary>
		/// This is the parent node "taskconfiguration\externalevents". The ExternalEvent*
		/// properties further down address the fields of its "externalevent" child entries.
		/// </summary>
		internal static IRegisteredTargetSetting ExternalEvents
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\externalevents" );
			}
		}

		internal static IRegisteredTargetSetting PriorityInfo
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\priorityinfo" );
			}
		}

		/// <summary>
		/// This path is one level below "systemevents". The Systemevent* properties that follow go
		/// one level deeper, into "systemevents\systemevent", and address the fields of each system
		/// event entry.
		/// </summary>
		internal static IRegisteredTargetSetting SystemeventsLibrary
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\systemevents\\library" );
			}
		}

		/// <summary>
		/// These are the per-entry fields of a system event: name, description, component id, event
		/// id, parameter id, parameter version and parameter struct. All share the
		/// "systemevents\systemevent" prefix.
		/// </summary>
		internal static IRegisteredTargetSetting SystemeventEventname
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\systemevents\\systemevent\\eventname" );
			}
		}

		internal static IRegisteredTargetSetting SystemeventDescription
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\systemevents\\systemevent\\description" );
			}
		}

		internal static IRegisteredTargetSetting SystemeventComponentId
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\systemevents\\systemevent\\component-id" );
			}
		}

		internal static IRegisteredTargetSetting SystemeventEventId
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\systemevents\\systemevent\\event-id" );
			}
		}

		internal static IRegisteredTargetSetting SystemeventParameterId
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\systemevents\\systemevent\\parameter-id" );
			}
		}

		internal static IRegisteredTargetSetting SystemeventParameterVersion
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\systemevents\\systemevent\\parameter-version" );
			}
		}

		internal static IRegisteredTargetSetting SystemeventParameterStruct
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\systemevents\\systemevent\\parameter-struct" );
			}
		}

		/// <summary>
		/// These are the per-entry fields of an external event under
		/// "externalevents\externalevent": name, description, id and parameter list.
		/// </summary>
		internal static IRegisteredTargetSetting ExternalEventName
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\externalevents\\externalevent\\name" );
			}
		}

		internal static IRegisteredTargetSetting ExternalEventDescription
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\externalevents\\externalevent\\description" );
			}
		}

		internal static IRegisteredTargetSetting ExternalEventId
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\externalevents\\externalevent\\id" );
			}
		}

		internal static IRegisteredTargetSetting ExternalEventParameterlist
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\externalevents\\externalevent\\parameterlist" );
			}
		}

		/// <summary>
		/// These four settings live under "taskconfiguration\applicationtasks". They are separate
		/// from the top-level defaults of the same leaf names.
		/// </summary>
		internal static IRegisteredTargetSetting ApplicationTasksDefaultTaskPriority
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\applicationtasks\\defaulttaskpriority" );
			}
		}

		internal static IRegisteredTargetSetting ApplicationTasksCycleTimeDefault
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\applicationtasks\\cycletimedefault" );
			}
		}

		internal static IRegisteredTargetSetting DefaultKindOfTask
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\applicationtasks\\defaultkindoftask" );
			}
		}

		internal static IRegisteredTargetSetting DefaultEventName
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\applicationtasks\\defaulteventname" );
			}
		}

		/// <summary>
		/// The key is "multicore-cores" directly under "taskconfiguration". It is distinct from
		/// SupportMulticore, which lives under "runtime_features".
		/// </summary>
		internal static IRegisteredTargetSetting MultiCoreCores
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\multicore-cores" );
			}
		}

		/// <summary>
		/// This is the task group branch. "taskgroups-editable" sits on the "taskgroups" node
		/// itself, while groupname and core are fields of each "taskgroup" child.
		/// </summary>
		internal static IRegisteredTargetSetting TaskGroupsEditable
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\taskgroups\\taskgroups-editable" );
			}
		}

		internal static IRegisteredTargetSetting TaskGroupsGroupname
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\taskgroups\\taskgroup\\groupname" );
			}
		}

		internal static IRegisteredTargetSetting TaskGroupsCore
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "taskconfiguration\\taskgroups\\taskgroup\\core" );
			}
		}

		/// <summary>
		/// This is the third setting taken from "runtime_features" rather than from the task
		/// configuration branch.
		/// </summary>
		internal static IRegisteredTargetSetting SupportMulticore
		{
			get
			{
				return APEnvironment.TargetSettingsProvider.GetSetting( "runtime_features\\support-multicore" );
			}
		}
	}
}
