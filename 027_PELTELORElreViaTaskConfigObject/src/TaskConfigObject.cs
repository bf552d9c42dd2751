/*
 * Represents one PLC task configuration. It stores the serialized GUIDs, system events, external
 * events and task groups of that configuration, and it reads its tasks from its child objects. It
 * checks those tasks against limits taken from the target settings of the nearest device above it,
 * then writes the result as a language-model XML string. GetLanguageModel drives the work: it runs
 * CheckTaskConfig, which refreshes the target info first, and then emits either one error POU
 * carrying the error lines or the full set of task POUs, data types, global variables, setup POUs,
 * system-event code and profiler code. Static handlers, registered once by the static constructor,
 * react to removed objects, pasted objects and updated devices by clearing language models, fixing
 * task groups and cores, and refreshing system events. Most members reach the device through
 * FormatDeviceObject-style parent walks in FindDeviceObject, so an instance needs MetaObject
 * assigned before they are used.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Xml;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.PlcLogicObject;
using System.Linq;

namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>
	/// The TypeGuid value on this class is what the static Guid property returns, reading the
	/// attribute back through reflection on each access.
	/// </summary>
	[TypeGuid("{AE1DE277-A207-4a28-9EFB-456C06BD52F3}")]
	[StorageVersion("3.3.0.0")]
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Class cannot be divided into subclasses because of released interfaces")]
	public class TaskConfigObject : GenericObject2, ITaskConfigObject7, ITaskConfigObject6, ITaskConfigObject5, ILanguageModelProvider, IMergeableObject, IHasLocalizedDisplayName
	{
        /// <summary>
        /// Created empty by the constructor and serialized under the name TaskConfigurationList;
        /// the task properties below build their arrays from child objects, not from this list.
        /// </summary>
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("TaskConfigurationList")]
        TaskList _tasks;

        /// <summary>
        /// Only exposed through the obsolete SystemEvents property; the list that code generation
        /// and device updates work with is _alSysEventList.
        /// </summary>
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("SystemEventList")]
        [Obsolete("DO NOT USE. Use ISysEvent instead.")]
        SystemEventList _systemEvents;

        /// <summary>
        /// Trimmed, upper-cased event names maintained by AddExternalEvent and RemoveExternalEvent;
        /// null until the first add or until ExternalEvents is assigned. Its serialized name
        /// ExternalEventList is the only one for which GetGenericCollectionSerializationMode can
        /// switch to the older pair-collection format.
        /// </summary>
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("ExternalEventList")]
        [StorageVersion("3.3.1.0")]
        [StorageIgnorable]
        List<string> _externalEvents;

        /// <summary>
        /// Null while nothing has been stored; the SystemEventList getter turns that into an empty
        /// list, and AddSystemEventsLanguageModel treats null as no active event. Generation sorts
        /// this list temporarily and puts the previous list back afterwards.
        /// </summary>
        [StorageVersion("3.5.1.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("alSysEventList")]
        [StorageDefaultValue(null)]
        private List<ISysEvent> _alSysEventList = null;

        /// <summary>
        /// Null until the MetaObject setter or SetTaskGroups fills it. The setter seeds it from the
        /// target's groups, or with one default group when the target has none; SetTaskGroups can
        /// later replace it with any list, even an empty one.
        /// </summary>
        [StorageVersion("3.5.12.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("alTaskGroups")]
        [StorageDefaultValue(null)]
        private List<ITaskGroup> _alTaskGroups = null;

        /// <summary>
        /// Assigned through the MetaObject property; the project handle, object GUID, name and
        /// parent GUID used throughout this class all come from it.
        /// </summary>
        private IMetaObject _metaObject;
        /// <summary>
        /// Built in the constructor with this object as its owner; GetLanguageModel asks it to
        /// append profiler code as the very last step of a successful generation.
        /// </summary>
        private ProfilerConfigObject _profilerObject;
        /// <summary>
        /// Helper holding the checks, error-line formatting and code-text builders used by
        /// CheckTaskConfig and GetLanguageModel; the same instance is handed out as Checker.
        /// </summary>
        private LanguageModelContents LanguageModelContents;
        /// <summary>
        /// Limits and capabilities of the target device. Null after construction and replaced by a
        /// new object on every SetTargetTaskInfo call, so members that read it without calling
        /// SetTargetTaskInfo first (MultiCore, TargetSettings) see whatever the last call left.
        /// </summary>
        private NewTargetTaskInfo _targetTaskInfo;

        #region Backwards-Compatibility

        /// <summary>
        /// Written as the slot attribute of the error POU and of every task POU; the setup-call POU
        /// writes the same number as its download_slot.
        /// </summary>
        private static readonly int TASKCONFIG_SLOT = 30000;

        /// <summary>
        /// Returns GenericCollectionSerializationMode for specific ValueNames.
        /// </summary>
        /// <param name="valueName">The name of the serialized property inside object.</param>
        /// <param name="info">The version information where the object was written to.</param>
        /// <param name="forceLegacy">Forces old serialization mode if true.</param>
        /// <returns>CollectionSerializationMode for specified valueName.</returns>
        public override GenericCollectionSerializationMode? GetGenericCollectionSerializationMode(string valueName, IArchiveVersionInfo info, bool forceLegacy, IArchiveReporter reporter)
        {
            // Only the external-event list is affected; every other member keeps the base class's
            // mode.
            if (IsCompatibilitySerializationMember(valueName))
            {
                if (forceLegacy || IsCompatibilitySerializationVersion(info))
                {
                    return GenericCollectionSerializationMode.GenericPairCollection;
                }
            }
            return base.GetGenericCollectionSerializationMode(valueName, info, forceLegacy, reporter);
        }

        private bool IsCompatibilitySerializationMember(string valueName)
        {
            return valueName == "ExternalEventList";
        }

        private bool IsCompatibilitySerializationVersion(IArchiveVersionInfo info)
        {
            // A null info never counts as old, so without version information only forceLegacy can
            // select the pair format.
            return info != null && info.GetTargetVersion(this) < new Version(3, 5, 1, 0);
        }

        #endregion

        /// <summary>
        /// Id of the error POU emitted when the checks fail. Empty until
        /// CreateErrorGuidIfNotSerialized derives one from this object's name and GUID, or until
        /// OnObjectAdded assigns a random one to a pasted configuration.
        /// </summary>
        private Guid _errorGuid = Guid.Empty;
        public Guid ErrorGuid { get => _errorGuid; set => _errorGuid = value; }

        /// <summary>
        /// Id of the generated _Implicit_KindOfTask type. While it is empty, GetLanguageModel
        /// returns null and produces no code at all. This and the id fields below are marked
        /// DefaultNotRelevant for comparison.
        /// </summary>
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("enum_guid")]
        [DefaultComparison("enum_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid KIND_OF_TASK_ENUM_GUID = Guid.Empty;

        /// <summary>
        /// Id of the generated _Implicit_Jitter_Distribution data type.
        /// </summary>
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("jitter_distribution_guid")]
        [DefaultComparison("jitter_distribution_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid JITTER_DISTRIBUTION_STRUCT_GUID = Guid.Empty;

        /// <summary>
        /// Id of the generated _Implicit_Task_Info data type, whose layout GetLanguageModel chooses
        /// by byte support, parent-sync support and compiler version.
        /// </summary>
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("task_struct_guid")]
        [DefaultComparison("task_struct_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid TASK_STRUCT_GUID = Guid.Empty;

        /// <summary>
        /// Id of the generated _Implicit_Task_Config_Info data type.
        /// </summary>
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("task_config_info_guid")]
        [DefaultComparison("task_config_info_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid TASK_CONFIG_INFO_STRUCT_GUID = Guid.Empty;

        /// <summary>
        /// Id of the global interface that holds the task configuration variables.
        /// </summary>
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("task_global_vars_guid")]
        [DefaultComparison("task_global_vars_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid TASK_GLOBAL_VARS_GUID = Guid.Empty;

        /// <summary>
        /// Id of the generated __Setup__Call__POU program.
        /// </summary>
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("setup_call_pou_guid")]
        [DefaultComparison("setup_call_pou_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid SETUP_CALL_POU_GUID = Guid.Empty;

        /// <summary>
        /// Id of the external __sys__setup__tasks POU, which is emitted with an interface only.
        /// </summary>
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("sys_setup_pou_guid")]
        [DefaultComparison("sys_setup_pou_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid SYS_SETUP_POU_GUID = Guid.Empty;

        /// <summary>
        /// The profiler ids from here down are serialized with the configuration, like the ids
        /// above.
        /// </summary>
        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("profiler_global_vars_guid")]
        [DefaultComparison("profiler_global_vars_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid PROFILER_GLOBAL_VARS_GUID = Guid.Empty;

        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("profiler_init_code_guid")]
        [DefaultComparison("profiler_init_code_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid PROFILER_INIT_CODE_GUID = Guid.Empty;

        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("profiler_cycle_code_guid")]
        [DefaultComparison("profiler_cycle_code_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid PROFILER_CYCLE_CODE_GUID = Guid.Empty;

        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("profiler_fb_guid")]
        [DefaultComparison("profiler_fb_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid PROFILER_FB_GUID = Guid.Empty;

        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("profiler_method_reset_guid")]
        [DefaultComparison("profiler_method_reset_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid PROFILER_METHOD_RESET_GUID = Guid.Empty;

        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("profiler_method_starttiming_guid")]
        [DefaultComparison("profiler_method_starttiming_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid PROFILER_METHOD_STARTTIMING_GUID = Guid.Empty;

        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("profiler_method_stoptiming_guid")]
        [DefaultComparison("profiler_method_stoptiming_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid PROFILER_METHOD_STOPTIMING_GUID = Guid.Empty;

        [StorageVersion("3.3.0.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("profiler_iectaskgetprofiling_guid")]
        [DefaultComparison("profiler_iectaskgetprofiling_guid", ComparisonRelevance.DefaultNotRelevant)]
        public Guid PROFILER_IECTASKGETPROFILING_GUID = Guid.Empty;

        /// <summary>
        /// The system-event ids from here to SYSEVENTS_EVENTRESETGET_PROPERTY_GUID stay empty until
        /// the SystemEventList setter runs on a modifiable object; it fills each empty one with a
        /// new random GUID. Once set they are kept, so the generated element ids stay the same
        /// across regenerations.
        /// </summary>
        [StorageVersion("3.5.1.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("sysevents_global_vars_guid")]
        [DefaultComparison("sysevents_global_vars_guid", ComparisonRelevance.DefaultNotRelevant)]
        [StorageIgnorable]
        public Guid SYSEVENTS_GLOBAL_VARS_GUID = Guid.Empty;

        /// <summary>
        /// Id of the __SystemEventHandlerFB POU; the four method ids below write it as their pou-id
        /// attribute.
        /// </summary>
        [StorageVersion("3.5.1.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("sysevents_functionsblock_guid")]
        [DefaultComparison("sysevents_functionsblock_guid", ComparisonRelevance.DefaultNotRelevant)]
        [StorageIgnorable]
        public Guid SYSEVENTS_FUNCTIONBLOCK_GUID = Guid.Empty;

        /// <summary>
        /// Id of the FB_INIT method of the system-event handler FB.
        /// </summary>
        [StorageVersion("3.5.1.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("sysevents_fbinit_method_guid")]
        [DefaultComparison("sysevents_fbinit_method_guid", ComparisonRelevance.DefaultNotRelevant)]
        [StorageIgnorable]
        public Guid SYSEVENTS_FB_INIT_METHOD_GUID = Guid.Empty;

        /// <summary>
        /// Id of the FB_EXIT method of the system-event handler FB.
        /// </summary>
        [StorageVersion("3.5.1.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("sysevents_fbexit_method_guid")]
        [DefaultComparison("sysevents_fbexit_method_guid", ComparisonRelevance.DefaultNotRelevant)]
        [StorageIgnorable]
        public Guid SYSEVENTS_FB_EXIT_METHOD_GUID = Guid.Empty;

        /// <summary>
        /// Id of the EventCallback method of the system-event handler FB.
        /// </summary>
        [StorageVersion("3.5.1.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("sysevents_eventcallback_method_guid")]
        [DefaultComparison("sysevents_eventcallback_method_guid", ComparisonRelevance.DefaultNotRelevant)]
        [StorageIgnorable]
        public Guid SYSEVENTS_EVENTCALLBACK_METHOD_GUID = Guid.Empty;

        /// <summary>
        /// Id of the __getReset method of the system-event handler FB.
        /// </summary>
        [StorageVersion("3.5.1.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("sysevents_resetget_property_guid")]
        [DefaultComparison("sysevents_resetget_property_guid", ComparisonRelevance.DefaultNotRelevant)]
        [StorageIgnorable]
        public Guid SYSEVENTS_EVENTRESETGET_PROPERTY_GUID = Guid.Empty;

        /// <summary>
        /// Replaced by RegisterParentTasks and reset to an empty array by UnregisterParentTasks. It
        /// starts empty, so ParentTasks sees no null unless a caller registers one.
        /// </summary>
        [StorageVersion("3.5.10.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("parent_tasks")]
        [StorageIgnorable]
        Guid[] _parentTasks = new Guid[] { };

        /// <summary>
        /// Stored together with the parent tasks and cleared back to empty by
        /// UnregisterParentTasks.
        /// </summary>
        [StorageVersion("3.5.10.0")]
        [DefaultDuplication(DuplicationMethod.CLONE)]
        [DefaultSerialization("device_app")]
        [StorageIgnorable]
        Guid _DeviceApplicationGuid = Guid.Empty;

        /// <summary>
        /// Re-entrancy marker for GetLanguageModel: it holds this object's GUID while a generation
        /// is running and is empty otherwise.
        /// </summary>
        private Guid _currentGuid = Guid.Empty;

        /// <summary>
        /// MetaObject is not set yet, so nothing here may touch _metaObject; task groups are seeded
        /// later, by the MetaObject setter.
        /// </summary>
        public TaskConfigObject()
		{
			_tasks = new TaskList();
            _systemEvents = new SystemEventList();
            _profilerObject = new ProfilerConfigObject(this);
            _targetTaskInfo = null;
            LanguageModelContents = new LanguageModelContents(this);
        }

		/// <summary>
		/// A static constructor runs once for the type, so the three handlers are registered a
		/// single time for all instances. Device updates are observed only if a device manager
		/// exists at that moment.
		/// </summary>
		static TaskConfigObject()
		{
            APEnvironment.ObjectMgr.ObjectRemoved += new ObjectRemovedEventHandler(OnObjectRemoved);
            APEnvironment.ObjectMgr.ObjectAdded += new ObjectEventHandler(OnObjectAdded);
            if (APEnvironment.DeviceMgrOrNull != null)
            {
                APEnvironment.DeviceMgrOrNull.DeviceUpdated += new DeviceEventHandler(OnDeviceUpdated);
            }
		}

		#region ITaskConfigObject3 Members

        /// <summary>
        /// Builds the task list from the live sub-objects, sorted by task name. Tasks with the same
        /// name are all kept, so that CheckTaskConfig can report them.
        /// </summary>
        /// <summary>
        /// Orders task names like the default comparer but never reports two names as equal, so
        /// SortedList.Add keeps a second task of the same name instead of throwing.
        /// </summary>
        private static readonly IComparer<string> s_taskNameComparer = Comparer<string>.Create((a, b) => { int n = Comparer<string>.Default.Compare(a, b); return n != 0 ? n : 1; });

        /// <summary>
        /// Reads every child object through ObjectMgr and keeps those that are ITaskObject,
        /// including tasks excluded from build. Each read builds a new array, so callers get a
        /// snapshot. It needs _metaObject set.
        /// </summary>
        public ITaskObject[] Tasks
        {
            get
            {
                SortedList<string, ITaskObject> sortedTasks = new SortedList<string, ITaskObject>(s_taskNameComparer);

                foreach (Guid objGuid in _metaObject.SubObjectGuids)
                {
                    // Every child is read, whatever its type, so the cost grows with the number of
                    // children.
                    IMetaObject metaSubObj = APEnvironment.ObjectMgr.GetObjectToRead(_metaObject.ProjectHandle, objGuid);

                    if (metaSubObj.Object is ITaskObject)
                    {
                        ITaskObject taskObj = metaSubObj.Object as ITaskObject;

                        sortedTasks.Add(taskObj.Name, taskObj);
                    }

                }

                ITaskObject[] ai = new ITaskObject[sortedTasks.Count];
                sortedTasks.Values.CopyTo(ai, 0);

                return ai;
            }

        }

        /// <summary>
        /// Same scan as Tasks, but it drops children that the language model manager reports as
        /// excluded from build. CheckTaskConfig and code generation both use this list, so excluded
        /// tasks get neither per-task checks nor POUs.
        /// </summary>
        public ITaskObject[] TasksNotExcludedFromBuild
        {
            get
            {
                SortedList<string, ITaskObject> sortedTasks = new SortedList<string, ITaskObject>(s_taskNameComparer);

                foreach (Guid objGuid in _metaObject.SubObjectGuids)
                {
                    IMetaObject metaSubObj = APEnvironment.ObjectMgr.GetObjectToRead(_metaObject.ProjectHandle, objGuid);

                    if (metaSubObj.Object is ITaskObject && !APEnvironment.LanguageModelMgr.IsExcludedFromBuild(metaSubObj.ProjectHandle, metaSubObj.ObjectGuid))
                    {
                        ITaskObject taskObj = metaSubObj.Object as ITaskObject;

                        sortedTasks.Add(taskObj.Name, taskObj);
                    }
                }

                ITaskObject[] ai = new ITaskObject[sortedTasks.Count];
                sortedTasks.Values.CopyTo(ai, 0);

                return ai;
            }
        }

        /// <summary>
        /// Returns only parent-synchronous tasks, sorted by name; like Tasks it keeps tasks with
        /// the same name.
        /// </summary>
        public ITaskObject[] ParentSynchronTasks
        {
            get
            {
                SortedList<string, ITaskObject> sortedTasks = new SortedList<string, ITaskObject>(s_taskNameComparer);

                foreach (Guid objGuid in _metaObject.SubObjectGuids)
                {
                    IMetaObject metaSubObj = APEnvironment.ObjectMgr.GetObjectToRead(_metaObject.ProjectHandle, objGuid);

                    if (metaSubObj.Object is ITaskObject)
                    {
                        ITaskObject taskObj = metaSubObj.Object as ITaskObject;

                        // Only KindOfTask.ParentSyncronoustask is kept; the kind is read from each
                        // task object itself.
                        if (taskObj.KindOf == KindOfTask.ParentSyncronoustask)
                            sortedTasks.Add(taskObj.Name, taskObj);
                    }
                }

                ITaskObject[] ai = new ITaskObject[sortedTasks.Count];
                sortedTasks.Values.CopyTo(ai, 0);

                return ai;
            }
        }
        

        /// <summary>
        /// The same LanguageModelContents instance that CheckTaskConfig uses, so outside callers
        /// run the same checks.
        /// </summary>
        public ITaskChecker Checker
        {
            get { return LanguageModelContents; }
        }

        #endregion

		[Obsolete("DO NOT USE. Use SystemEventList instead.")]
		public ISystemEventList SystemEvents
		{
			get
			{
				// Returns the legacy list created in the constructor, which is not null.
				return _systemEvents;
			}
        }

        /// <summary>
        /// Always returns null; current event lists are supplied through the SystemEventList setter
        /// instead.
        /// </summary>
        [Obsolete("DO NOT USE. Use ISysEvent instead.")]
        public ISystemEvent CreateSystemEvent()
        {
            return null;
        }

        #region ITaskConfigObject4 Members

        /// <summary>
        /// Each read returns a new list, so adding or removing entries in it changes nothing
        /// stored. The ISysEvent entries are the stored ones, which is why OnDeviceUpdated can edit
        /// them through the list it reads and then save the object.
        /// </summary>
        public List<ISysEvent> SystemEventList
        {
            get
            {
                List<ISysEvent> sEventList = new List<ISysEvent>();
                if (_alSysEventList != null)
                {
                    sEventList.AddRange(_alSysEventList);
                }
                return sEventList;
            }

            set
            {
                // Ids are only allocated on a modifiable object. On a read-only object the list is
                // still replaced, but empty ids stay empty.
                if ((value != null) && (MetaObject.IsToModify))
                {
                    // Each id is created once and then kept, so repeated sets do not change the
                    // ids written into the generated code.
                    if (SYSEVENTS_FUNCTIONBLOCK_GUID == Guid.Empty)
                    {
                        SYSEVENTS_FUNCTIONBLOCK_GUID = Guid.NewGuid();
                    }

                    if (SYSEVENTS_FB_INIT_METHOD_GUID == Guid.Empty)
                    {
                        SYSEVENTS_FB_INIT_METHOD_GUID = Guid.NewGuid();
                    }

                    if (SYSEVENTS_FB_EXIT_METHOD_GUID == Guid.Empty)
                    {
                        SYSEVENTS_FB_EXIT_METHOD_GUID = Guid.NewGuid();
                    }

                    if (SYSEVENTS_EVENTCALLBACK_METHOD_GUID == Guid.Empty)
                    {
                        SYSEVENTS_EVENTCALLBACK_METHOD_GUID = Guid.NewGuid();
                    }

                    if (SYSEVENTS_EVENTRESETGET_PROPERTY_GUID == Guid.Empty)
                    {
                        SYSEVENTS_EVENTRESETGET_PROPERTY_GUID = Guid.NewGuid();
                    }

                    if (SYSEVENTS_GLOBAL_VARS_GUID == Guid.Empty)
                    {
                        SYSEVENTS_GLOBAL_VARS_GUID = Guid.NewGuid();
                    }
                }

                // Stores a copy of the given entries, not the caller's list object, so later
                // changes to that list do not reach this object.
                _alSysEventList = new List<ISysEvent>();
                _alSysEventList.AddRange(value);
            }
        }

        /// <summary>
        /// Core count is the highest listed core number plus one: cores {0,1,2,3} give 4 and {0,5}
        /// give 6, while a highest entry below zero gives 0 because of the -1 floor. Returns 0 when
        /// the target does not support multicore; UseTaskGroups refreshes the target info first.
        /// </summary>
        public int MaxCores
        {
            get
            {
                if (!UseTaskGroups)
                {
                    return 0;
                }

                return Math.Max(_targetTaskInfo.MultiCoreCores.Max(), -1) + 1;
            }
        }

        /// <summary>
        /// Integer division by 32: 4 cores give 0, 32 cores give 1 and 64 give 2; 0 without task
        /// groups.
        /// </summary>
        public int CoreBitsArrayBound
        {
            get
            {
                if (!UseTaskGroups)
                    return 0;
                else
                    return MaxCores / 32;
            }
        }

        /// <summary>
        /// Refreshes the target info on each read, so the answer follows the device's current
        /// settings.
        /// </summary>
        public bool SupportNewParentSyncTaskType
        {
            get
            {
                SetTargetTaskInfo();
                return _targetTaskInfo.SupportNewParentSyncTaskType;
            }
        }

        /// <summary>
        /// Also refreshes the target info on each read; CheckTaskConfig and the struct selection in
        /// GetLanguageModel both consult it.
        /// </summary>
        public bool UseTaskGroups
        {
            get
            {
                SetTargetTaskInfo();
                return _targetTaskInfo.SupportMulticore;
            }
        }

        /// <summary>
        /// Returns a new array, so callers cannot change the stored list through it; an empty array
        /// when no groups were ever set.
        /// </summary>
        public ITaskGroup[] GetTaskGroups()
        {
            if (_alTaskGroups == null)
            {
                return new ITaskGroup[] { };
            }
            else
            {
                return _alTaskGroups.ToArray();
            }
        }

        /// <summary>
        /// Always replaces the list. Null gives an empty list rather than null, so the MetaObject
        /// setter will not seed default groups again.
        /// </summary>
        public void SetTaskGroups(ITaskGroup[] taskGroups)
        {
            _alTaskGroups = new List<ITaskGroup>();
            if (taskGroups != null)
            {
                _alTaskGroups.AddRange(taskGroups);
            }
        }

        /// <summary>
        /// Names are matched case-insensitively by upper-casing both with the invariant culture, so
        /// "iec-tasks" finds "IEC-Tasks". Returns the first match, or null.
        /// </summary>
        public ITaskGroup GetTaskGroup(string stGroupname)
        {
            GetTaskGroups();
            foreach (ITaskGroup tg in _alTaskGroups)
            {
                if (tg.Groupname.ToUpperInvariant() == stGroupname.ToUpperInvariant())
                {
                    return tg;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a fresh group from the parameterless constructor; it joins this configuration
        /// only when passed to SetTaskGroups.
        /// </summary>
        public ITaskGroup CreateTaskGroup()
        {
            return new TaskGroup() as ITaskGroup;
        }
        #endregion

        #region IGenericObject
        public IMetaObject MetaObject
        {
			get
			{
				return _metaObject;
			}
			set
			{
                // Assigned before the groups are seeded, because SetTargetTaskInfo walks up the
                // parents of this meta object to find the device.
                _metaObject = value;

                // Seeding happens only while the list is still null, so a loaded or previously set
                // list, even an empty one, is kept.
                if (_alTaskGroups == null)
                {
                    _alTaskGroups = new List<ITaskGroup>();
                    NewTargetTaskInfo ti = SetTargetTaskInfo();
                    if (ti != null)
                        _alTaskGroups.AddRange(ti.TaskGroups);

                    // Fallback when the target lists no groups: one group named "IEC-Tasks" on
                    // core -1, marked default and checked.
                    if( _alTaskGroups.Count == 0)
                        _alTaskGroups.Add(new TaskGroup("IEC-Tasks", -1, true, true) as ITaskGroup);
                }

			}
		}

		/// <summary>
		/// This object has no embedded objects and returns null.
		/// </summary>
		public IEmbeddedObject[] EmbeddedObjects
		{
			get { return null; }
		}

        #endregion

        #region IMetaObjectDescription Members

        public static Guid Guid
        {
            get
            {
                // Index 0 is safe because the class carries exactly one TypeGuid attribute.
                return ((TypeGuidAttribute)typeof(TaskConfigObject).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;
            }
        }

        public Guid Namespace
        {
            get
            {
                // Always the empty GUID.
                return Guid.Empty;
            }
        }

        public string LocalizedDisplayName
        {
            get
            {
                // Looked up on every read under the resource key TaskConfigObjectName.
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TaskConfigObjectName");
            }
        }
        #endregion

        #region Check
        /// <summary>
        /// Collects every problem rather than stopping at the first: each failed rule appends one
        /// error line to stErrors and clears bOk, and the result is true only if no rule failed.
        /// The rules that also test bOk (task group, microsecond unit, system tick) are skipped
        /// once any earlier rule, for this task or a previous one, has failed.
        /// </summary>
        protected bool CheckTaskConfig(out string stErrors)
		{
            // Refreshed first because every limit below is read from _targetTaskInfo.
            SetTargetTaskInfo();

            ITaskObject[] ai = TasksNotExcludedFromBuild;

			bool bOk = true;

			stErrors = string.Empty;

			// Error: no task
			if (ai.Length == 0)
			{
				// An empty build-filtered list fails even when the configuration has tasks that
				// are all excluded from build.
				string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrNoTaskDefined");
				stErrors += LanguageModelContents.GetErrorLine(MetaObject.ObjectGuid, MetaObject.Name, PositionInfo.None, stError);
				bOk = false;
			}

            // Error: more than maximum number of tasks
            if (ai.Length > _targetTaskInfo.MaxNumOfTasks)
            {
                // Counts only tasks included in the build: with a maximum of 4, five included
                // tasks reach this line.
                string sMaxTasksReached = APEnvironment.Engine.ResourceManager.GetString(typeof (Resources), "ErrMaxTasksReached");
                stErrors += LanguageModelContents.GetErrorLine(MetaObject.ObjectGuid, MetaObject.Name, PositionInfo.None, sMaxTasksReached);
                bOk = false;
            }

            // Error: more than maximum number of cyclic tasks
            int maxCyclic = (_targetTaskInfo.SupportInterval ? _targetTaskInfo.MaxIntervalTasks : 0);
            // When the target does not support interval tasks the limit is 0, so one cyclic task
            // already fails; the freewheeling, event and status checks below follow the same
            // pattern with their own support flags.
            if (NumOfTasksNotExcluded(KindOfTask.Cyclic) > maxCyclic)
            {
                string sMaxCyclicReached = APEnvironment.Engine.ResourceManager.GetString(typeof (Resources), "ErrMaxCyclicTasksReached");
                stErrors += LanguageModelContents.GetErrorLine(MetaObject.ObjectGuid, MetaObject.Name, PositionInfo.None, sMaxCyclicReached);
                bOk = false;
            }

            // Error: more than maximum number of freewheeling tasks
            int maxFree = (_targetTaskInfo.SupportFreewheeling ? _targetTaskInfo.MaxFreeTasks : 0);
            // Freewheeling limit is 0 unless the target supports freewheeling tasks.
            if (NumOfTasksNotExcluded(KindOfTask.Freewheeling) > maxFree)
            {
                string sMaxFreewheelingReached = APEnvironment.Engine.ResourceManager.GetString(typeof (Resources), "ErrMaxFreewheelingTasksReached");
                stErrors += LanguageModelContents.GetErrorLine(MetaObject.ObjectGuid, MetaObject.Name, PositionInfo.None, sMaxFreewheelingReached);
                bOk = false;
            }

            // Error: more than maximum number of event tasks
            int maxEveytn = (_targetTaskInfo.SupportEvent ? _targetTaskInfo.MaxEventTasks : 0);
            // Event limit is 0 unless the target supports event tasks.
            if (NumOfTasksNotExcluded(KindOfTask.EventControlled) > maxEveytn)
            {
                string sMaxEventReached = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrMaxEventTasksReached");
                stErrors += LanguageModelContents.GetErrorLine(MetaObject.ObjectGuid, MetaObject.Name, PositionInfo.None, sMaxEventReached);
                bOk = false;
            }

            // Error: more than maximum number of status tasks
            int maxStatus = (_targetTaskInfo.SupportStatus ? _targetTaskInfo.MaxStatusTasks : 0);
            // Status limit is 0 unless the target supports status tasks.
            if (NumOfTasksNotExcluded(KindOfTask.Status) > maxStatus)
            {
                string sMaxStatusReached = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrMaxStatusTasksReached");
                stErrors += LanguageModelContents.GetErrorLine(MetaObject.ObjectGuid, MetaObject.Name, PositionInfo.None, sMaxStatusReached);
                bOk = false;
            }

            // Error: more than maximum number of ExternalEvents
            int maxExternal = _targetTaskInfo.MaxExternalEvents;
            // External tasks have no support flag here; their limit is MaxExternalEvents as given.
            if (NumOfTasksNotExcluded(KindOfTask.External) > maxExternal)
            {
                string sMaxStatusReached = APEnvironment.Engine.ResourceManager.GetString(typeof (Resources), "MaxExternalEventTasksReached");
                stErrors += LanguageModelContents.GetErrorLine(MetaObject.ObjectGuid, MetaObject.Name, PositionInfo.None, sMaxStatusReached);
                bOk = false;
            }

            // Error: a task name is declared more than once
            Hashtable alreadyDupped = new Hashtable();

            // The loop variable is typed ITaskObject2, so each task in the list must implement
            // that interface for the cast to succeed.
            foreach (ITaskObject2 to1 in ai)
			{
				string stObjectName = to1.MetaObject.Name;
                Guid guidObjectGuid = to1.MetaObject.ObjectGuid;

                string errorText = string.Empty;
				if (!LanguageModelContents.CheckTaskName(to1.Name))
				{
					errorText = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrIdentifierExpected");
					stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, to1, PositionInfo.BeginIdentifierText, errorText);
					bOk = false;
				}
				else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 16, 0)
					&& !LanguageModelContents.CheckTaskName(to1.Name, out errorText))
				{
					stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, to1, PositionInfo.BeginIdentifierText, errorText);
					bOk = false;
				}

				// Error: task priority has to be "integer ascii"
                bool bValidPriority = true;

                // Explicit tasks use the target's priority range; implicit tasks always use the
                // fixed range -31 to 62.
                if (!to1.Implicit)
                {
                    bValidPriority = LanguageModelContents.CheckPriority(to1.Priority,
                        _targetTaskInfo.MinTaskPriority,
                        _targetTaskInfo.MaxTaskPriority);
                }
                else
                {
                    bValidPriority = LanguageModelContents.CheckPriority(to1.Priority, -31, 62);
                }

                // The error is placed at the priority text of the task.
                if (!bValidPriority)
				{
					string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrInvalidTaskPriority");
					stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, to1, PositionInfo.BeginPriorityText, stError);
					bOk = false;
				}

                // Error: task group has to exist.
                if (UseTaskGroups && APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 12, 0))
                {
                    ITaskObject5 to5 = to1 as ITaskObject5;
                    if (bOk && to5 != null)
                    {
                        // The lookup is case-insensitive, as in GetTaskGroup.
                        if (GetTaskGroup(to5.TaskGroup) == null)
                        {
                            string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrTaskGroupUndefined");
                            // The error text names the missing group.
                            stError = string.Format(stError, to5.TaskGroup);
                            stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, to1, PositionInfo.BeginTaskGroup, stError);
                            bOk = false;
                        }
                    }
                }

                // Error: task interval has to be "integer ascii"
                if (Common.HasKnownInterval(this, to1))
				{
                    // Whether a task has an interval to check at all is decided by
                    // Common.HasKnownInterval.
                    string stError = string.Empty;
					uint uiCycleTimeMin = _targetTaskInfo.CycleTimeMin;
					uint uiCycleTimeMax = _targetTaskInfo.CycleTimeMax;
                    uint uiCycleTimeModulo = _targetTaskInfo.CycleTimeModulo;
                    ulong uiCalculatedCycleTimeInMicroseconds = 0;

                    // On failure, the computed value picks the message: above the maximum, below
                    // the minimum, off the modulo grid, otherwise generic. Example: limits 1000 to
                    // 1000000, modulo 2 and a computed 3000 lie inside the range, but 3000 % (2 *
                    // 1000) = 1000, so the NotModulo text with 2 is used.
                    if (!LanguageModelContents.CheckInterval(to1.Interval, to1.IntervalUnit, uiCycleTimeMin, uiCycleTimeMax, uiCycleTimeModulo, out uiCalculatedCycleTimeInMicroseconds))
					{
                        // A computed value of 0 always gets the generic interval message.
                        if (uiCalculatedCycleTimeInMicroseconds != 0)
                        {
                            if (uiCalculatedCycleTimeInMicroseconds > uiCycleTimeMax)
                            {
                                stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrInvalidInterval_MaximumExceeded");
                            }
                            else if (uiCalculatedCycleTimeInMicroseconds < uiCycleTimeMin)
                            {
                                stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrInvalidInterval_BelowMinimum");
                            }
                            else if ((uiCycleTimeModulo > 0) && ((uiCalculatedCycleTimeInMicroseconds % (uiCycleTimeModulo * 1000)) != 0))
                            {
                                stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrInvalidInterval_NotModulo");
                                stError = string.Format(stError, uiCycleTimeModulo);
                            }
                            else
                            {
                                stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrInvalidTaskInterval");
                            }
                        }
                        else
                        {
                            stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrInvalidTaskInterval");
                        }
                        
                        
						stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, to1, PositionInfo.BeginIntervalText, stError);
						bOk = false;
					}

                    // Microsecond units are refused on targets without microsecond support, even
                    // when the value itself passed.
                    if (bOk && !_targetTaskInfo.SupportMicroseconds && to1.IntervalUnit == "µs")
                    {
                        stError = APEnvironment.Engine.ResourceManager.GetString(typeof (Resources), "ErrInvalidTaskInterval");
                        stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, to1, PositionInfo.BeginIntervalText, stError);
                        bOk = false;
                    }

                    // The system-tick check runs only when the target names a tick and it parses
                    // to a non-zero duration; a tick that does not parse skips the check.
                    if (bOk && _targetTaskInfo.SystemTick != string.Empty)
                    {
                        uint uiStandardScanDurationInUs = 0;
                        if (LanguageModelContents.ScanDurationUs(_targetTaskInfo.SystemTick, out uiStandardScanDurationInUs))
                        {
                            if ((uiStandardScanDurationInUs != 0) && !LanguageModelContents.CheckSystemTick(to1.Interval, to1.IntervalUnit, uiStandardScanDurationInUs))
                            {
                                stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrSystemTick");
                                stError = string.Format(stError, _targetTaskInfo.SystemTick);
                                stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, to1, PositionInfo.BeginIntervalText, stError);
                                bOk = false;
                            }
                        }
                    }

                    
				}

                // Error: an event task has to have an event which has to be an identifier (complete or undecorated namespace)
                if (to1.KindOf == KindOfTask.EventControlled
                    || to1.KindOf == KindOfTask.Status)
                {
                    // Event and status tasks take their event from Event; external tasks are
                    // checked against ExternalEvent below, with a different error position.
                    if (!LanguageModelContents.CheckEvent(to1.Event))
                    {
                        string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrInvalidTaskEvent");
                        stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, to1, PositionInfo.BeginEventText, stError);
                        bOk = false;
                    }
                }

                // Error: an external event task has to have an event which has to be an identifier (complete or undecorated namespace)
                if (to1.KindOf == KindOfTask.External)
                {
                    if (!LanguageModelContents.CheckEvent(to1.ExternalEvent))
                    {
                        string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrInvalidTaskEvent");
                        stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, to1, PositionInfo.BeginExternalEvent, stError);
                        bOk = false;
                    }
                }


                // Error: watchdog time has to be "integer ascii"
                if (to1.Watchdog.Enabled)
                {
                    // int.MaxValue is the default, replaced by WatchDogTimeMax whenever target
                    // info is present; the minimum is 0 and no modulo applies.
                    uint uiWatchdogTimeMax = int.MaxValue;
                    ITargetTaskInfo7 ttinfo7 = _targetTaskInfo;
                    if (ttinfo7 != null)
                        uiWatchdogTimeMax = ttinfo7.WatchDogTimeMax;

                    // The watchdog time fails either on range or on a microsecond unit that the
                    // target does not support.
                    if (!LanguageModelContents.CheckInterval(to1.Watchdog.Time, to1.Watchdog.TimeUnit, 0, uiWatchdogTimeMax, 0)
                        || (!_targetTaskInfo.SupportMicroseconds && to1.Watchdog.TimeUnit == "µs"))
                    {
                        string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrInvalidWatchdogTime");
                        stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, to1, PositionInfo.BeginWatchdogTimeText, stError);
                        bOk = false;
                    }

                    // Error: watchdog sensitivity has to be "integer ascii"
                    if (!LanguageModelContents.CheckSensitivity(to1.Watchdog.Sensitivity))
                    {
                        // Sensitivity is checked only for an enabled watchdog, like the time.
                        string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrInvalidWatchdogSensitivity");
                        stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, to1, PositionInfo.BeginWatchdogSensitivityText, stError);
                        bOk = false;
                    }

                }


                // Error: a task's POU name has to be an identifier
                foreach (IPouObject ipou in to1.POUs)
				{
					// Each called POU name must be an identifier; the error is placed on that POU
					// entry by its id rather than on a task field.
					if (!LanguageModelContents.IsIdentifier(ipou.Name))
					{
						string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrIdentifierExpected");
						stError = string.Format(stError, ipou.Name);
						stErrors += LanguageModelContents.GetErrorLine(guidObjectGuid, stObjectName, ipou.Id, stError);
						bOk = false;
					}
				}

                // Error: multiple tasks with the same name
                int multiPresent = 0;
                // Counts tasks with this name across the whole list with case-sensitive
                // comparison. Once a second one is found the name is reported once and recorded,
                // so tasks A, A, B give exactly one error for A, raised while checking the first A
                // and skipped for the second.
                foreach (ITaskObject tcmp in ai)
                {
                    if (tcmp.Name == to1.Name)
                        multiPresent += 1;
                    if (multiPresent > 1 && !alreadyDupped.ContainsKey(to1.Name))
                    {
                        string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrTaskNameAlreadyUsed");
                        stError = string.Format(stError, to1.Name);
                        // The duplicate-name error is attached to the configuration, not to either
                        // task.
                        stErrors += LanguageModelContents.GetErrorLine(MetaObject.ObjectGuid, MetaObject.Name, PositionInfo.None, stError);
                        alreadyDupped.Add(to1.Name, 0);
                        bOk = false;
                    }
                }
            }

            // Error: more than one task with the same priority
            if (_targetTaskInfo.ProhibitDuplicatePriorities)
            {
                // Priorities are compared across every task configuration under the same device,
                // including those under nested applications, after trimming. The first task with a
                // priority is kept and each later one is reported, so " 1", "1", "2" report the
                // second task. This path needs FindDeviceObject to find a device.
                IDeviceObject pDevObj = FindDeviceObject();
                List<ITaskObject> alTasks = new List<ITaskObject>();
                GetAllTasksNotExcluded(pDevObj.MetaObject, ref alTasks);
                Hashtable htPriority = new Hashtable();
                foreach (ITaskObject pTask in alTasks)
                {
                    if (!htPriority.ContainsKey(pTask.Priority.Trim()))
                    {
                        htPriority.Add(pTask.Priority.Trim(), pTask);
                    }
                    else
                    {
                        string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrPriorityAlreadyUsed");
                        stErrors += LanguageModelContents.GetErrorLine(pTask.MetaObject.ObjectGuid, pTask, PositionInfo.BeginPriorityText, stError);
                        bOk = false;
                    }
                }
            }
            
            if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 13, 0)
                && _alTaskGroups != null && _targetTaskInfo != null && _targetTaskInfo.MultiCore)
            {
                // Dictionary used as a set, so a core number listed twice by the target is stored
                // once.
                Dictionary<int, object> dictCoresAvailable = new Dictionary<int, object>();

                foreach (int iCoreAvailable in _targetTaskInfo.MultiCoreCores)
                {
                    if (!dictCoresAvailable.ContainsKey(iCoreAvailable))
                        dictCoresAvailable.Add(iCoreAvailable, null);
                }

                foreach (ITaskGroup tg in _alTaskGroups)
                {
                    if (!dictCoresAvailable.ContainsKey(tg.Core))
                    {
                        string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "ErrInvalidCore");
                        stError = string.Format(stError, tg.Groupname);

                        // The error text names the group; the position is BeginCore on the
                        // configuration itself.
                        stErrors += LanguageModelContents.GetErrorLine(this.MetaObject.ObjectGuid, this.MetaObject.Name, PositionInfo.BeginCore, stError);
                        bOk = false;
                    }
                }
            }

            return bOk;
		}

        /// <summary>
        /// Depth-first walk from a device or application: task configurations contribute their
        /// tasks included in the build, application and PLC logic objects are descended into, and
        /// other children are ignored. Tasks are appended to alTasks in visit order.
        /// </summary>
        private void GetAllTasksNotExcluded(IMetaObject mo, ref List<ITaskObject> alTasks)
        {
          // Objects without children end the recursion here.
          if(mo.SubObjectGuids == null 
            || mo.SubObjectGuids.Length == 0)
            {
                return;
            }
          foreach(Guid subObjGuid in mo.SubObjectGuids)
            {
                IMetaObjectStub subMo = APEnvironment.ObjectMgr.GetMetaObjectStub(mo.ProjectHandle, subObjGuid);
                // Children whose stub cannot be read are skipped.
                if (subMo == null)
                {
                    continue;
                }
                // The type is tested on the stub, so only matching children are read in full.
                if (typeof(ITaskConfigObject).IsAssignableFrom(subMo.ObjectType))
                {
                    ITaskConfigObject tco = APEnvironment.ObjectMgr.GetObjectToRead(mo.ProjectHandle, subMo.ObjectGuid).Object as ITaskConfigObject;
                    if (tco == null)
                        continue;
                    
                    foreach(ITaskObject t in tco.Tasks)
                    {
                        if (!APEnvironment.LanguageModelMgr.IsExcludedFromBuild(t.MetaObject.ProjectHandle, t.MetaObject.ObjectGuid))
                        {
                            alTasks.Add(t);
                        }
                    }
                }
                else if (typeof(IApplicationObject).IsAssignableFrom(subMo.ObjectType) || typeof(IPlcLogicObject).IsAssignableFrom(subMo.ObjectType))
                {
                    IMetaObject subMO = APEnvironment.ObjectMgr.GetObjectToRead(mo.ProjectHandle, subMo.ObjectGuid);
                    if (subMO != null)
                    {
                        GetAllTasksNotExcluded(subMO, ref alTasks);
                    }
                    
                }

                
            }
            
        }

    #endregion

        #region ILanguageModelProvider Members

        public static string GetErrorPOUName(string stObjectName)
		{
			// Example: "Task Configuration" becomes "Task_Configuration__ERROR"; every space in
			// the result becomes an underscore.
			return (stObjectName + "__ERROR").Replace(' ', '_');
		}

		/// <summary>
		/// Returns null when there is nothing to generate (library project, empty
		/// KIND_OF_TASK_ENUM_GUID), an empty string on re-entry, and otherwise one language-model
		/// XML element. Side effects: stale models are removed, namely task models when checks
		/// fail, the error POU model when they pass, and system-event models when no event is
		/// active.
		/// </summary>
		public virtual string GetLanguageModel()
		{
			IProject pro = APEnvironment.Engine.Projects.GetProjectByHandle(_metaObject.ProjectHandle);
			Debug.Assert(pro != null);
			// Library projects get no task code at all.
			if (pro.Library)
			{
				return null;
			}

			if (_metaObject == null)
			{
				throw new InvalidOperationException("This object does not belong to a meta object.");
			}

            // Don't create any code if the task config does not support task classes at all.
            if (KIND_OF_TASK_ENUM_GUID == Guid.Empty)
            {
                return null;
            }

			Debug.Assert(_metaObject.ParentObjectGuid != Guid.Empty);

			// The parent is expected to be the application; its GUID becomes the application-id
			// attribute.
			IMetaObject metaAppl = APEnvironment.ObjectMgr.GetObjectToRead(_metaObject.ProjectHandle, _metaObject.ParentObjectGuid);
			Debug.Assert(metaAppl != null);
			Debug.Assert(metaAppl.Object is IApplicationObject);

            // Computed once and reused for every task POU interface below, so the device is looked
            // up once for all of them.
            bool bSimplified = Simplified();

            // Generation can re-enter for the same object; the nested call returns an empty model
            // instead of recursing. _currentGuid is cleared when generation ends, also when it
            // throws.
            if (_currentGuid == _metaObject.ObjectGuid)
            {
                // recursive alert!
                return string.Empty;
            }

            // Set only after the early returns, so those paths never leave the marker set; the
            // finally below clears it on every path past this point.
            _currentGuid = _metaObject.ObjectGuid;

            try
            {
            Guid myAppGuid = metaAppl.ObjectGuid;

			// Must come before the error POU, which uses _errorGuid as both its id and its
			// task-id.
			CreateErrorGuidIfNotSerialized();

			StringWriter output = new StringWriter();
			XmlTextWriter xmlwriter = new XmlTextWriter(output);	

			xmlwriter.WriteStartElement("language-model");
			xmlwriter.WriteAttributeString("application-id", myAppGuid.ToString());

            // Byte support chooses between the BYTE-based and WORD-packed struct layouts below and
            // is also passed to the config-info and variable builders.
            bool bByteSupport = HasByteSupport();

			string stErrors;
            // Validation decides between the two outputs: failing checks replace all task code
            // with a single error POU.
            if (!CheckTaskConfig(out stErrors))
			{
                // Uses Tasks, not the build-filtered list, so the models of excluded tasks are
                // removed too.
                foreach (ITaskObject to1 in Tasks)
                {
                    APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, to1.MetaObject.ObjectGuid);
                }

                // generate error pou
                xmlwriter.WriteStartElement("pou");
				xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
				xmlwriter.WriteAttributeString("id", _errorGuid.ToString());
				string stName = GetErrorPOUName(_metaObject.Name);
				// The error POU name goes through the same GetTaskPOUName transformation as the
				// task POU names.
				xmlwriter.WriteAttributeString("name", LanguageModelContents.GetTaskPOUName(stName));
				xmlwriter.WriteAttributeString("slot", TASKCONFIG_SLOT.ToString());
				xmlwriter.WriteAttributeString("task-id", _errorGuid.ToString());

                if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 10, 0))
                {
                    xmlwriter.WriteElementString("interface",
                        "{attribute 'force_precompile_checks'} {implicit on}FUNCTION CallTask__TaskConfiguration__ERROR: BOOL{implicit off}");
                }
                else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 3, 0))
                {
                    xmlwriter.WriteElementString("interface",
                        "{implicit on}FUNCTION CallTask__TaskConfiguration__ERROR: BOOL{implicit off}");
                }
                else
                {
                    xmlwriter.WriteElementString("interface", LanguageModelContents.CreateTaskPOUInterface(stName, HasCycleControl(), bSimplified));
                }

                // The collected error lines become the body, so they are reported when that POU is
                // compiled.
                xmlwriter.WriteElementString("body", stErrors);

                xmlwriter.WriteEndElement();
			}
			else
			{
                #region remove error-pou language model
                // Once checks pass, any model left under _errorGuid by an earlier failed
                // generation is removed.
                APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, _errorGuid);
                #endregion

                #region pou-list: the task configuration
                xmlwriter.WriteStartElement("task-list");  // writes the guids of the tasks
				xmlwriter.WriteAttributeString("id", _metaObject.ObjectGuid.ToString());
				xmlwriter.WriteAttributeString("name", LanguageModelContents.GetTaskPOUName(_metaObject.Name));

                // Same build-filtered list that was checked, so exactly the tasks that passed
                // validation get POUs.
                ITaskObject[] ai = TasksNotExcludedFromBuild;
                foreach (ITaskObject to1 in ai)
				{
					xmlwriter.WriteStartElement("task");
					xmlwriter.WriteAttributeString("id", to1.MetaObject.ObjectGuid.ToString());
					xmlwriter.WriteAttributeString("name", to1.Name);
                    // A parent-synchronous task names its parent only when it implements
                    // ITaskObject4; otherwise the attribute is left out.
                    if (to1.KindOf == KindOfTask.ParentSyncronoustask)
                        if (to1 is ITaskObject4)
                        {
                            xmlwriter.WriteAttributeString("parent-synch-task", (to1 as ITaskObject4).ParentSynchronTask);
                        }
					xmlwriter.WriteEndElement();
				}
                xmlwriter.WriteEndElement();
                #endregion

                #region pou-list: the single tasks
                // The index i is the task's position in the name-sorted, build-filtered list and
                // is passed to CreateTaskPOUBody, so adding, renaming or excluding a task can
                // shift the indexes of the others.
                for (int i = 0; i < ai.Length; ++i)
				{
					ITaskObject to1 = ai[i];
					xmlwriter.WriteStartElement("pou");
					xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
					xmlwriter.WriteAttributeString("id", to1.MetaObject.ObjectGuid.ToString());
					xmlwriter.WriteAttributeString("name", LanguageModelContents.GetTaskPOUName(to1.Name));
					xmlwriter.WriteAttributeString("slot", TASKCONFIG_SLOT.ToString());
					xmlwriter.WriteAttributeString("task-id", to1.MetaObject.ObjectGuid.ToString());
                    // HasCycleControl looks up the device again on each call, here and in the body
                    // line below.
                    xmlwriter.WriteElementString("interface", LanguageModelContents.CreateTaskPOUInterface(to1.Name, HasCycleControl(), bSimplified));
                    xmlwriter.WriteElementString("body", LanguageModelContents.CreateTaskPOUBody(to1, i, this, HasCycleControl()));
					xmlwriter.WriteEndElement();

					// create language model for task event
					if (LanguageModelContents.NeedsEventFunction(to1))
					{
						// The event function POU uses the task's own EventPOUGuid, which
						// OnObjectRemoved removes together with the task.
						xmlwriter.WriteStartElement("pou");
						xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
						xmlwriter.WriteAttributeString("id", to1.EventPOUGuid.ToString());
						xmlwriter.WriteAttributeString("name", LanguageModelContents.EventFunctionName(to1));
                        xmlwriter.WriteElementString("interface", LanguageModelContents.CreateEventFunctionInterface(to1));
                        xmlwriter.WriteElementString("body", LanguageModelContents.CreateEventFunctionBody(to1));
						xmlwriter.WriteEndElement();
					}
				}
				#endregion

                #region data-types: task configuration
                #region Kind of task enum

                // The data types below all belong to this configuration object and use the
                // serialized ids, so their ids stay stable across generations.
                xmlwriter.WriteStartElement("data-type");

                xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
                xmlwriter.WriteAttributeString("id", KIND_OF_TASK_ENUM_GUID.ToString());
                xmlwriter.WriteAttributeString("name", "_Implicit_KindOfTask");

                // The enum gains _implicit_parentsync only when the target supports the new
                // parent-sync task type; the task struct selection below tests the same flag
                // first.
                if (SupportNewParentSyncTaskType)
                {
                    xmlwriter.WriteElementString("interface", 
                    @"{attribute 'hide'}
			TYPE _Implicit_KindOfTask: 
				(_implicit_cyclic, _implicit_event, _implicit_external, _implicit_freewheeling, _implicit_parentsync);
			END_TYPE
			");
                }
                else
                {
                    xmlwriter.WriteElementString("interface",
                    @"{attribute 'hide'}
			TYPE _Implicit_KindOfTask: 
				(_implicit_cyclic, _implicit_event, _implicit_external, _implicit_freewheeling);
			END_TYPE
			");
                }


                xmlwriter.WriteEndElement();

                #endregion

                #region Jitter Distribution structure

                xmlwriter.WriteStartElement("data-type");

                xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
                xmlwriter.WriteAttributeString("id", JITTER_DISTRIBUTION_STRUCT_GUID.ToString());
                xmlwriter.WriteAttributeString("name", "_Implicit_Jitter_Distribution");

                // Three WORD fields; the task struct variants below refer to this type through
                // pJitterDistribution.
                xmlwriter.WriteElementString("interface", 
                    @"{attribute 'hide'}
			TYPE _Implicit_Jitter_Distribution:
			STRUCT
				wRangeMax: WORD;
				wCountJitterNeg: WORD;
				wCountJitterPos: WORD;
			END_STRUCT
			END_TYPE");

                xmlwriter.WriteEndElement();

                #endregion

                #region Task Configuration structure

                xmlwriter.WriteStartElement("data-type");

                xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
                xmlwriter.WriteAttributeString("id", TASK_STRUCT_GUID.ToString());
                xmlwriter.WriteAttributeString("name", "_Implicit_Task_Info");

                // Note: If we dont have byte support the structure has to be packed: using WORD instead of BYTE.
                if (!bByteSupport)
                {
                    if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 6, 0))
                    {
                        xmlwriter.WriteElementString("interface",
                        @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO WSTRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: DWORD;				
				pszExternalEvent: POINTER TO WSTRING;
				dwTaskEntryFunctionPointer: DWORD;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
				bShouldBlock: BOOL;
				bActive: BOOL;
				dwIECCycleCount: DWORD;
			END_STRUCT
			END_TYPE");
                    }
                    else
                    {
                        xmlwriter.WriteElementString("interface",
                            @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO WSTRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: DWORD;				
				pszExternalEvent: POINTER TO WSTRING;
				dwTaskEntryFunctionPointer: DWORD;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
				wByteDummy: WORD;
				wDummy: WORD;
				dwIECCycleCount: DWORD;
			END_STRUCT
			END_TYPE");
                    }
                }
                else
                {
                    if (SupportNewParentSyncTaskType)
                    {
                        xmlwriter.WriteElementString("interface",
                            @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO STRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: POINTER TO BYTE;				
				pszExternalEvent: POINTER TO STRING;
				dwTaskEntryFunctionPointer: POINTER TO BYTE;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
				byDummy: BYTE;
				bShouldBlock: BOOL;
				bActive : BOOL;
				dwIECCycleCount: DWORD;
                nCoreConfigured: INT;
                nCoreCurrent: INT;
                pTaskGroup: POINTER TO _Implicit_TaskGroup_Info;
				pszParentTaskName : POINTER TO STRING;            
			END_STRUCT
			END_TYPE");
                    }
                    else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 12, 0))
                    {
                        // Here the task-group pointer depends on UseTaskGroups; with it the struct
                        // refers to _Implicit_TaskGroup_Info, which is emitted below under a
                        // condition that includes this one.
                        if (UseTaskGroups)
                        {
                            xmlwriter.WriteElementString("interface",
                            @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO STRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: POINTER TO BYTE;				
				pszExternalEvent: POINTER TO STRING;
				dwTaskEntryFunctionPointer: POINTER TO BYTE;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
				byDummy: BYTE;
				bShouldBlock: BOOL;
				bActive : BOOL;
				dwIECCycleCount: DWORD;
                nCoreConfigured: INT;
                nCoreCurrent: INT;
                pTaskGroup: POINTER TO _Implicit_TaskGroup_Info;                
			END_STRUCT
			END_TYPE");
                        }
                        else
                        {   
                            xmlwriter.WriteElementString("interface",
                            @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO STRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: POINTER TO BYTE;				
				pszExternalEvent: POINTER TO STRING;
				dwTaskEntryFunctionPointer: POINTER TO BYTE;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
				byDummy: BYTE;
				bShouldBlock: BOOL;
				bActive : BOOL;
				dwIECCycleCount: DWORD;
			END_STRUCT
			END_TYPE");
                        }
                    }
                    else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 11, 0))
                    {
                        // MultiCore reads the target info that CheckTaskConfig refreshed earlier
                        // in this generation.
                        if (MultiCore)
                        {
                            xmlwriter.WriteElementString("interface",
                            @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO STRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: POINTER TO BYTE;				
				pszExternalEvent: POINTER TO STRING;
				dwTaskEntryFunctionPointer: POINTER TO BYTE;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
				byDummy: BYTE;
				bShouldBlock: BOOL;
				bActive : BOOL;
				dwIECCycleCount: DWORD;
                nCoreConfigured: INT;
                nCoreCurrent: INT;
			END_STRUCT
			END_TYPE");
                        }
                        else
                        {
                            xmlwriter.WriteElementString("interface",
                            @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO STRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: POINTER TO BYTE;				
				pszExternalEvent: POINTER TO STRING;
				dwTaskEntryFunctionPointer: POINTER TO BYTE;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
				byDummy: BYTE;
				bShouldBlock: BOOL;
				bActive : BOOL;
				dwIECCycleCount: DWORD;
			END_STRUCT
			END_TYPE");
                        }
                    }
                    else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 9, 0))
                    {
                        xmlwriter.WriteElementString("interface",
                        @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO STRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: POINTER TO BYTE;				
				pszExternalEvent: POINTER TO STRING;
				dwTaskEntryFunctionPointer: POINTER TO BYTE;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
				byDummy: BYTE;
				bShouldBlock: BOOL;
				bActive : BOOL;
				dwIECCycleCount: DWORD;
                nCoreConfigured: INT;
                nCoreCurrent: INT;
			END_STRUCT
			END_TYPE");
                    }
                    else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 6, 0))
                    {
                        xmlwriter.WriteElementString("interface",
                            @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO STRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: POINTER TO BYTE;				
				pszExternalEvent: POINTER TO STRING;
				dwTaskEntryFunctionPointer: POINTER TO BYTE;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
				byDummy: BYTE;
				bShouldBlock: BOOL;
				bActive : BOOL;
				dwIECCycleCount: DWORD;
			END_STRUCT
			END_TYPE");

                    }
                    else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 0, 0))
                    {
                        xmlwriter.WriteElementString("interface",
                            @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO STRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: POINTER TO BYTE;				
				pszExternalEvent: POINTER TO STRING;
				dwTaskEntryFunctionPointer: POINTER TO BYTE;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
				byDummy: BYTE;
				wDummy: WORD;
				dwIECCycleCount: DWORD;
			END_STRUCT
			END_TYPE");
                    }
                    else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 3, 1, 0))
                    {
                        xmlwriter.WriteElementString("interface",
                            @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO STRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: DWORD;				
				pszExternalEvent: POINTER TO STRING;
				dwTaskEntryFunctionPointer: DWORD;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
				byDummy: BYTE;
				wDummy: WORD;
				dwIECCycleCount: DWORD;
			END_STRUCT
			END_TYPE");
                    }
                    else
                    {
                        // Oldest layout: no fields after bWithinSPSTimeSlicing.
                        xmlwriter.WriteElementString("interface",
                        @"{attribute 'hide'}
			TYPE _Implicit_Task_Info:
			STRUCT 
				dwVersion: DWORD;
				pszName: POINTER TO STRING;
				nPriority: INT;
				KindOf: _Implicit_KindOfTask;
				bWatchdog: BOOL;
				bProfilingTask: BOOL;
				dwEventFunctionPointer: POINTER TO BYTE;				
				pszExternalEvent: POINTER TO STRING;
				dwTaskEntryFunctionPointer: POINTER TO BYTE;
				dwWatchdogSensitivity: DWORD;
				dwInterval: DWORD;				
				dwWatchdogTime: DWORD;				
				dwLastCycleTime: DWORD;
				dwAverageCycleTime: DWORD;
				dwMaxCycleTime: DWORD;
				dwMinCycleTime: DWORD;
				diJitter: DINT;
				diJitterMin: DINT;
				diJitterMax: DINT;
				dwCycleCount: DWORD;
				wTaskStatus: WORD;
				wNumOfJitterDistributions: WORD;
				pJitterDistribution: POINTER TO _Implicit_Jitter_Distribution;
				bWithinSPSTimeSlicing: BOOL;
			END_STRUCT
			END_TYPE");
                    }
                }

                xmlwriter.WriteEndElement();

                #endregion

                // Emitted whenever a chosen task struct variant may point to it.
                if (UseTaskGroups || SupportNewParentSyncTaskType)
                {
                    xmlwriter.WriteStartElement("data-type");

                    xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
                    Guid TASKGROUP_STRUCT_GUID = Guid.Empty;

                    // Name-based SHA-1 GUID from the listener type GUID, this object's GUID and a
                    // fixed name, so the id is the same on every generation for the same
                    // configuration and differs between configurations.
                    TASKGROUP_STRUCT_GUID = GuidHelper.CreateNameBasedGuid(AddTaskConfigListener.TYPEGUID, MetaObject.ObjectGuid, "TASKGROUP_STRUCT_GUID", GuidHelper.UUIDVersion.name_based_sha1);

                    xmlwriter.WriteAttributeString("id", TASKGROUP_STRUCT_GUID.ToString());

                    xmlwriter.WriteAttributeString("name", "_Implicit_TaskGroup_Info");

                    xmlwriter.WriteElementString("interface",
                    @"{attribute 'hide'}
			TYPE _Implicit_TaskGroup_Info:
			STRUCT 
                 dwVersion: DWORD;
                 pszGroupName: POINTER TO STRING;
                 dwTaskGroupOptions: DWORD;
                 diMaxCores: DINT;
                 parrdwCoreBits: POINTER TO DWORD;
			END_STRUCT
			END_TYPE");

                    xmlwriter.WriteEndElement();
                }

                xmlwriter.WriteStartElement("data-type");

                xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
                xmlwriter.WriteAttributeString("id", TASK_CONFIG_INFO_STRUCT_GUID.ToString());
                xmlwriter.WriteAttributeString("name", "_Implicit_Task_Config_Info");

                // The contents depend on this object's tasks and on byte support and are built by
                // LanguageModelContents.
                xmlwriter.WriteElementString("interface", LanguageModelContents.CreateTaskConfigInfoStruct(this, bByteSupport));

                xmlwriter.WriteEndElement();

                #endregion

                #region global-interface: task configuration

                xmlwriter.WriteStartElement("global-interface");  // contains all task configurations
				xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
				xmlwriter.WriteAttributeString("id", TASK_GLOBAL_VARS_GUID.ToString());
                xmlwriter.WriteAttributeString("name", APEnvironment.LMServiceProvider.TaskLMService.GeneratedTaskConfigStruct);
                // Marked with inhibit-online-change true, like the system-event FB and GVL further
                // down.
                xmlwriter.WriteAttributeString("inhibit-online-change", XmlConvert.ToString(true));
                // The variables depend on profiling support, simplified cycle, byte support and
                // simulation mode; each of these looks up the device again.
                xmlwriter.WriteElementString("interface", LanguageModelContents.CreateTaskConfigVariables(this, ProfilingSupported(), bSimplified, bByteSupport, SimulationMode));

                xmlwriter.WriteEndElement();
                #endregion

                #region pou-list - 2nd: setup-call
                xmlwriter.WriteStartElement("pou");
				xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
				xmlwriter.WriteAttributeString("id", SETUP_CALL_POU_GUID.ToString());
                {
                    // Same value as TASKCONFIG_SLOT, but written as download_slot rather than
                    // slot.
                    int iSetupCallSlot = 30000;
                    xmlwriter.WriteAttributeString("download_slot", iSetupCallSlot.ToString());
                    xmlwriter.WriteAttributeString("name", "__Setup__Call__POU");
                    xmlwriter.WriteElementString("interface",
                    @"{implicit on}
			PROGRAM __Setup__Call__POU
			VAR
			END_VAR
			{implicit off}");
                    // The program declares no variables; its body text comes from
                    // LanguageModelContents.
                    xmlwriter.WriteElementString("body", LanguageModelContents.Get_Setup_Call_Body());
                    xmlwriter.WriteEndElement();
                }
                #endregion

                #region pou-list - 3rd: sys-setup
                xmlwriter.WriteStartElement("pou");
				xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
				xmlwriter.WriteAttributeString("id", SYS_SETUP_POU_GUID.ToString());
                // Marked external and emitted with an interface only, without a body.
                xmlwriter.WriteAttributeString("external", XmlConvert.ToString(true));
                xmlwriter.WriteAttributeString("name", "__sys__setup__tasks");
                xmlwriter.WriteElementString("interface", LanguageModelContents.GetSysSetupTasksInterface());
                xmlwriter.WriteEndElement();
                #endregion

                #region System Event Objects

                // Appends system-event code, or removes its stale models when no event is active.
                AddSystemEventsLanguageModel(xmlwriter);

                #endregion

                #region pou-list - Profiling-part
                // Profiler code is written last, after the system events.
                _profilerObject.GenerateCode(xmlwriter);
                #endregion
            }

			// Closes the language-model root opened before the check, on both the error and the
			// success path.
			xmlwriter.WriteEndElement();

			xmlwriter.Flush();
			xmlwriter.Close();

            // The StringWriter holds the whole document once the writer has been flushed and
            // closed.
            return output.ToString();
            }
            finally
            {
                // Clears the re-entrancy marker also when generation throws, so a later call is
                // not mistaken for recursion.
                _currentGuid = Guid.Empty;
            }
		}

        private void CreateErrorGuidIfNotSerialized()
        {
            // A non-empty id, for example one assigned after a paste, is kept. Otherwise a
            // name-based SHA-1 GUID from the listener type GUID, this object's GUID and the error
            // POU name gives the same configuration the same error id each time.
            if (_errorGuid == Guid.Empty)
            {
                string stName = TaskConfigObject.GetErrorPOUName(MetaObject.Name);
                _errorGuid = GuidHelper.CreateNameBasedGuid(AddTaskConfigListener.TYPEGUID, MetaObject.ObjectGuid, stName, GuidHelper.UUIDVersion.name_based_sha1);
            }
        }

        public bool CanRename
        {
            get
            {
                // This configuration can never be renamed through this interface.
                return false;
            }
        }

        public void HandleRenamed()
        {
        }

        public string GetPositionText(long nPosition)
        {
            // Any position maps to the configuration's name.
            return MetaObject.Name;
        }

        public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
        {
            // Offers no text content and returns null.
            return null;
        }

        public bool CheckName(string stName)
        {
            // Accepts any name.
            return true;
        }

        public bool AcceptsChildObject(Type childObjectType)
        {
            // Decided by Common.AcceptsChildObject.
            return Common.AcceptsChildObject(childObjectType);
        }

        public bool AcceptsParentObject(IObject parentObject)
        {
            // Decided by Common.AcceptsParentObject.
            return Common.AcceptsParentObject(parentObject);
        }

        public int CheckRelationships(IObject parentObject, IObject[] childObjects)
        {
            // Decided by Common.CheckRelationships.
            return Common.CheckRelationships(parentObject, childObjects);
        }
        #endregion


        #region ITaskConfig2
        /// <summary>
        /// To construct new Target Task Info Object type dynamically
        /// </summary>
        public ITargetTaskInfo GetITargetTaskInfo()
        {
            // Rebuilds the target info, so each call reflects the current device settings;
            // UpdateTaskGroups and OnDeviceUpdated rely on that when a device has changed.
            SetTargetTaskInfo();
            return _targetTaskInfo as ITargetTaskInfo;
        }
        #endregion

        #region ITaskConfig3
        public List<string> ExternalEvents
        {
            get
            {
                // Returns the stored list itself, not a copy, and null before the first add;
                // changes made through it skip the trimming and upper-casing of AddExternalEvent.
                return _externalEvents;
            }
            set
            {
                _externalEvents = value;
            }
        }

        /// <summary>
        /// Example: " evt1 " is stored as "EVT1"; adding "Evt1" later finds it and returns true
        /// without a second entry. Null or blank names return false and create no list.
        /// </summary>
        public Boolean AddExternalEvent(string stExternalEventName)
        {
            if (stExternalEventName == null) return false;
            stExternalEventName = stExternalEventName.Trim();
            if (stExternalEventName == string.Empty) return false;

            if (_externalEvents == null) _externalEvents = new List<string>();

            stExternalEventName = stExternalEventName.ToUpperInvariant();
            
            if (_externalEvents.Contains(stExternalEventName)) return true;

            _externalEvents.Add(stExternalEventName);

            return true;
        }

        /// <summary>
        /// Returns false for a missing or empty list and for a blank name; otherwise true, whether
        /// or not the normalized name was present.
        /// </summary>
        public Boolean RemoveExternalEvent(string stExternalEventName)
        {
            if (_externalEvents == null || _externalEvents.Count == 0)
                return false;

            if (stExternalEventName == null) return false;
            stExternalEventName = stExternalEventName.Trim();
            if (stExternalEventName == string.Empty) return false;

            stExternalEventName = stExternalEventName.ToUpperInvariant();

            if (_externalEvents.Contains(stExternalEventName))
                _externalEvents.Remove(stExternalEventName);

            return true;

        }
        #endregion

        #region ITaskConfig
        [Obsolete("DO NOT USE")]
        public TargetTaskInfo GetTargetTaskInfo()
        {
            // Refreshes _targetTaskInfo as a side effect but always returns null;
            // GetITargetTaskInfo returns the actual object.
            SetTargetTaskInfo();
            return null;
        }
        #endregion

        #region ITaskConfigObject
        public IUniqueIdGenerator UniqueIdGenerator
        {
            // Always null.
            get { return null; }
        }

        #endregion

        #region TaskConfigObject
        /// <summary>
        /// Walks parent GUIDs upward through stubs, so ancestors are not read in full, and reads
        /// only the first ancestor whose type implements IDeviceObject. Returns null at the project
        /// root or when that device cannot be read.
        /// </summary>
        protected IDeviceObject FindDeviceObject()
		{
			int nProjectHandle = _metaObject.ProjectHandle;
			Guid parentObjectGuid = _metaObject.ParentObjectGuid;
			while (parentObjectGuid != Guid.Empty)
			{
				IMetaObjectStub metaParent = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, parentObjectGuid);
				if ((typeof(IDeviceObject).IsAssignableFrom(metaParent.ObjectType)))
				{
					IMetaObject metaObject = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, parentObjectGuid);
					if (metaObject == null)
					{
						return null;
					}
                    return metaObject.Object as IDeviceObject;
				}
				// Moves one level up; the loop ends at the first parent whose GUID is empty.
				parentObjectGuid = metaParent.ParentObjectGuid;
			}
			return null;
		}

        /// <summary>
        /// Uses the device identification as reported, unlike HasByteSupport; false when there is
        /// no device.
        /// </summary>
        private bool HasCycleControl()
        {
            IDeviceObject deviceObject = FindDeviceObject();
            if (deviceObject == null)
            {
                return false;
            }

            IDeviceIdentification id = deviceObject.DeviceIdentification;

            ITargetSettings ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(id);
            return LocalTargetSettings.CycleControlInIec.GetBoolValue(ts);
        }

        private bool HasByteSupport()
        {
            IDeviceObject deviceObject = FindDeviceObject();
            if (deviceObject == null)
            {
                return false;
            }

            // need real device identification, because device profile possibly sets simulation to false to avoid infinite recursions
            IDeviceIdentification id = deviceObject.DeviceIdentification;
            if (deviceObject is IDeviceObject5)
                id = (deviceObject as IDeviceObject5).DeviceIdentificationNoSimulation;
            ITargetSettings ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(id);
            return LocalTargetSettings.ByteSupport.GetBoolValue(ts);
        }

        /// <summary>
        /// False when there is no device or it does not implement IDeviceObject4.
        /// </summary>
        private bool SimulationMode
        {
            get
            {
                IDeviceObject4 deviceObject = FindDeviceObject() as IDeviceObject4;
                if (deviceObject == null)
                {
                    return false;
                }

                return deviceObject.SimulationMode;
            }
        }


        /// <summary>
        /// Replaces _targetTaskInfo on every call and returns it. Without a device, or without
        /// target settings for its identification, a default-constructed NewTargetTaskInfo is used,
        /// so _targetTaskInfo is not null after any call. The non-simulation identification is
        /// preferred when the device offers it.
        /// </summary>
        public NewTargetTaskInfo SetTargetTaskInfo()
        {
            IDeviceObject devObj = FindDeviceObject();
            if (devObj == null)
            {
                _targetTaskInfo = new NewTargetTaskInfo();

                return _targetTaskInfo;
            }

            IDeviceIdentification id;
            if (devObj is IDeviceObject5)
                id = (devObj as IDeviceObject5).DeviceIdentificationNoSimulation;
            else
                id = devObj.DeviceIdentification;

            ITargetSettings ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(id);
            if (ts == null)
            {
                _targetTaskInfo = new NewTargetTaskInfo();

                return _targetTaskInfo;
            }
            _targetTaskInfo = new NewTargetTaskInfo(ts);

            return _targetTaskInfo;
        }

        /// <summary>
        /// Scans Tasks again on each call, so each kind limit in CheckTaskConfig reads all children
        /// once more.
        /// </summary>
        private int NumOfTasksNotExcluded(KindOfTask type)
        {
            int nTask = 0;

            foreach (ITaskObject taskObj in Tasks)
            {
                if (!APEnvironment.LanguageModelMgr.IsExcludedFromBuild(taskObj.MetaObject.ProjectHandle,
                                                                        taskObj.MetaObject.ObjectGuid) && (taskObj.KindOf == type))
                {
                    nTask++;
                }
            }

            return nTask;
        }

        /// <summary>
        /// Static and one-way: once the profiling type is found missing, every instance returns
        /// false for the rest of the process without checking again.
        /// </summary>
        private static bool s_bProfilingPlugInMissing = false;
        public bool ProfilingSupported()
        {
            if (s_bProfilingPlugInMissing)
            {
                return false;
            }

            if (!APEnvironment.ExistsEnableProfilingType)
            {
                s_bProfilingPlugInMissing = true;
                return false;
            }

            IDeviceObject devObj = FindDeviceObject();

            if (devObj == null)
                return false;

            // Uses the plain device identification, not the non-simulation one.
            IDeviceIdentification id = devObj.DeviceIdentification;

            ITargetSettings ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(id);

            if (ts == null)
                return false;

            return LocalTargetSettings.SupportProfiling.GetBoolValue(ts);
        }

        /// <summary>
        /// Reads SimpleCycle from the device's target settings; false when there is no device.
        /// </summary>
        public bool Simplified()
        {
            IDeviceObject devObj = FindDeviceObject();

            if (devObj == null)
                return false;

            IDeviceIdentification id = devObj.DeviceIdentification;

            ITargetSettings ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(id);

            return LocalTargetSettings.SimpleCycle.GetBoolValue(ts);
        }

        #endregion  TaskConfigObject

        #region ObjectManager Events
        /// <summary>
        /// Runs for every removed object in any project; only task objects matter. It removes the
        /// task POU model and its event POU model, then requests a language-model update for the
        /// removed task's parent object.
        /// </summary>
        static void OnObjectRemoved(Object sender, ObjectRemovedEventArgs e)
		{
			if (e.MetaObject.Object is ITaskObject)
			{
                ITaskObject taskObj = e.MetaObject.Object as ITaskObject;

                APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(e.MetaObject.ProjectHandle, e.MetaObject.ObjectGuid);
                APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(e.MetaObject.ProjectHandle, taskObj.EventPOUGuid);
                APEnvironment.Engine.UpdateLanguageModel(e.MetaObject.ProjectHandle, e.MetaObject.ParentObjectGuid);
            }
		}

        /// <summary>
        /// Acts only on pastes, meaning ObjectAddedEventArgs2 with a PastedObject. A pasted
        /// configuration gets a new random ErrorGuid and merged task groups; a pasted task is moved
        /// into a valid group and core of its new configuration.
        /// </summary>
        static void OnObjectAdded(Object sender, ObjectEventArgs e)
        {
            if (e is ObjectAddedEventArgs2)
            {
                ObjectAddedEventArgs2 oaea = e as ObjectAddedEventArgs2;
                if (oaea.PastedObject != null)
                {
                    if (oaea.PastedObject.Object is ITaskConfigObject7)
                    {
                        // Update errorguid to be new one
                        TaskConfigObject taskConfig = APEnvironment.ObjectMgr.GetObjectToModify(oaea.ProjectHandle, oaea.ObjectGuid).Object as TaskConfigObject;
                        // A non-empty ErrorGuid stops CreateErrorGuidIfNotSerialized from deriving
                        // one, so the copy's error POU id is this random value rather than the
                        // source's.
                        taskConfig.ErrorGuid = Guid.NewGuid();
                        // Saved before UpdateTaskGroups reads the configuration again.
                        APEnvironment.ObjectMgr.SetObject(taskConfig.MetaObject, true, null);

                        UpdateTaskGroups(oaea.ProjectHandle, oaea.ObjectGuid);
                    }
                    else if (oaea.PastedObject.Object is ITaskObject5)
                    {
                        // Check and modify TaskGroup
                        IMetaObject moTask = APEnvironment.ObjectMgr.GetObjectToRead(oaea.ProjectHandle, oaea.ObjectGuid);
                        // Each missing piece along task, parent configuration and target info ends
                        // the handler without changing the task.
                        if (moTask == null)
                        {
                            return; // 'no tg handling'
                        }

                        ITaskObject5 task5 = moTask.Object as ITaskObject5;
                        if (task5 == null)
                        {
                            return; // 'no tg handling'
                        }

                        IMetaObject moTaskConfig = APEnvironment.ObjectMgr.GetObjectToRead(oaea.ProjectHandle, moTask.ParentObjectGuid);
                        if (moTaskConfig == null)
                        {
                            return; // 'no tg handling'
                        }
                           
                        ITaskConfigObject7 tco7 = moTaskConfig.Object as ITaskConfigObject7;
                        if (tco7 == null)
                        {
                            return; // 'no tg handling'
                        }

                        // The lookup is case-insensitive and gives null when the task names a
                        // group that the configuration lacks.
                        ITaskGroup tgTask5 = tco7.GetTaskGroup(task5.TaskGroup);

                        ITargetTaskInfo10 tti10 = tco7.GetITargetTaskInfo() as ITargetTaskInfo10;
                        if (tti10 == null)
                        {
                            return; // 'no tg handling'
                        }

                        ITaskGroup[] ataskGroups = tco7.GetTaskGroups();
                        IList<int> iacoreBits = tti10.MultiCoreCores;

                        // Example: with target cores {0,1}, a task in a group on core 3, or in an
                        // unknown group, moves to the first configured group, takes that group's
                        // core, and the handler stops.
                        if (tgTask5 == null || (iacoreBits.Contains(tgTask5.Core) == false))
                        {
                            if (ataskGroups.Length != 0)
                            {
                                // use the first TaskGroup
                                ITaskObject5 newTask5 = APEnvironment.ObjectMgr.GetObjectToModify(oaea.ProjectHandle, oaea.ObjectGuid).Object as ITaskObject5;
                                newTask5.TaskGroup = ataskGroups[0].Groupname;
                                 newTask5.Core = ataskGroups[0].Core;
                                APEnvironment.ObjectMgr.SetObject(newTask5.MetaObject, true, null);
                                return;
                            }
                        }

                        // Otherwise the task keeps its group, and that group's core is copied into
                        // the task when the two differ.
                        if (tgTask5.Core != task5.Core)
                        {
                            // Change core accordingly
                            ITaskObject5 newTask5 = APEnvironment.ObjectMgr.GetObjectToModify(oaea.ProjectHandle, oaea.ObjectGuid).Object as ITaskObject5;
                            newTask5.Core = tgTask5.Core;
                            APEnvironment.ObjectMgr.SetObject(newTask5.MetaObject, true, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges the task groups of the target with the configured task groups.
        /// </summary>
        static void UpdateTaskGroups(int nProjectHandle, Guid guidTaskConfigObject)
        {
            // An empty GUID means there is no configuration to update.
            if(guidTaskConfigObject==Guid.Empty){ return; }

            IMetaObject mo = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, guidTaskConfigObject);
            if (mo == null)
            {
                return;
            }

            ITaskConfigObject7 tco7 = mo.Object as ITaskConfigObject7;
            if (tco7 == null)
            {
                return;
            }

            // Names of the target's groups, used below so that a configured group whose name the
            // target already provides is not added twice.
            Dictionary<string, object> tgDictionary = new Dictionary<string, object>();

            // The merged result starts with the target's own groups and cores.
            List<ITaskGroup> tgNew = new List<ITaskGroup>();
            List<int> tiCore = new List<int>();

            ITargetTaskInfo10 tti10 = tco7.GetITargetTaskInfo() as ITargetTaskInfo10;
            if (tti10 != null)
            {

                tgNew.AddRange(tti10.TaskGroups);
                tiCore.AddRange(tti10.MultiCoreCores);

                foreach (ITaskGroup te in tti10.TaskGroups)
                {
                    tgDictionary[te.Groupname] = te;
                }
            }

            bool blEnable = APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 13, 0);

            ICollection<ITaskGroup> tgCurrent = tco7.GetTaskGroups();
            // When the configuration already has groups, merging continues in one case only: a
            // non-multicore target, exactly one current and one target group, both default, and
            // the target group on core -2. Any other existing set is left unchanged and the method
            // returns.
            if (tgCurrent != null
                && 0 < tgCurrent.Count)
            {
                bool blCompatyOk = false;

                if ((tti10.MultiCore == false) 
                        && (null != tgCurrent) && (1 == tgCurrent.Count) 
                            && (null != tgNew) && (1 == tgNew.Count) 
                                && (new List<ITaskGroup>(tgCurrent)[0].DefaultGroup == true) && (tgNew[0].DefaultGroup == true) 
                                    && (tgNew[0].Core == -2))
                {
                    blCompatyOk = true;
                }
                else
                {
                    return;
                }

            }
                    

            if (tti10.TaskGroupsEditable)
            {
                short slItems = -1;

                foreach (ITaskGroup tgCurrentItem in tgCurrent)
                {
                    // Index over all current groups, default ones included, starting at 0.
                    ++slItems;

                    if (tgCurrentItem.DefaultGroup == false)
                    {
                        if ((tiCore.Contains(tgCurrentItem.Core)) || (blEnable == true))
                        {
                            if (tgDictionary.ContainsKey(tgCurrentItem.Groupname) == false) // if name does not exist in 'new group' targettaskinfo add - otherwise ignore since gr has been put there already.
                            {
                                tgNew.Add(tgCurrentItem);
                            }
                        }
                        else
                        {
                            // inform the user about the fact that a prior task group cannot be reestablished
                            string stWarning = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "WrnTaskGroupRemoved");

                            // The position puts the group index above the low 16 bits: index 2
                            // gives 20 | (2 << 16) = 131092.
                            long twPosition = 20L
                                                    | ((short)slItems << 16); // 16 bits - group index

                            IMessage message = new TaskConfigMessage(tco7, String.Format(stWarning, tgCurrentItem.Groupname, tgCurrentItem.Core),
                                                                    Severity.Information, twPosition, 0);

                            // The message is stored under the task configuration message category,
                            // linked to this configuration.
                            APEnvironment.MessageStorage.AddMessage(TaskConfigMessageCategory.Instance, message);
                        }
                    }
                }


            }
            else if (tti10.MultiCore == false)
            {
                if (blEnable)
                {
                    foreach (ITaskGroup tgCurrentItem in tgCurrent)
                    {
                        if (tgCurrentItem.DefaultGroup == false
                            && tgDictionary.ContainsKey(tgCurrentItem.Groupname) == false)
                        {
                            tgNew.Add(tgCurrentItem);
                        }
                    }
                }
                else
                {
                    // inform the user that all task configured task groups will be ignored
                    string stWarning = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "WrnAllTaskGroupsIgnored");

                    IMessage message = new TaskConfigMessage(tco7, stWarning, Severity.Information, 20L, 0);

                    APEnvironment.MessageStorage.AddMessage(TaskConfigMessageCategory.Instance, message);
                }
            }

            // The merged list replaces the stored groups on a modifiable copy, which is then
            // saved; when nothing was appended, the result is just the target's groups.
            ITaskConfigObject7 tco = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, guidTaskConfigObject).Object as ITaskConfigObject7;
            tco.SetTaskGroups(tgNew.ToArray());
            APEnvironment.ObjectMgr.SetObject(tco.MetaObject, true, null);
        }

        /// <summary>
        /// For an updated device, finds every task configuration under it, through applications and
        /// PLC logic objects, merges its task groups, and then copies description, name, parameter
        /// struct and library from the device's system events onto the matching stored events.
        /// </summary>
        static void OnDeviceUpdated(Object sender, DeviceEventArgs e)
        {
            IMetaObjectStub moss = APEnvironment.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
            // Events for anything other than a device object are ignored.
            if (moss == null || !(typeof(IDeviceObject).IsAssignableFrom(moss.ObjectType)))
            {
                return;
            }

            List<Guid> taskConfigurationGuids = new List<Guid>();
            CollectTaskConfigurationGuids(moss, taskConfigurationGuids);

            foreach (Guid tcGuid in taskConfigurationGuids)
            {
                // Update the task group.
                UpdateTaskGroups(e.ProjectHandle, tcGuid);


                // Update system events from the device.
                ITaskConfigObject7 taskConfigurationObj = APEnvironment.ObjectMgr.GetObjectToRead(e.ProjectHandle, tcGuid).Object as ITaskConfigObject7;
                // Configurations without stored events, without target info of the required
                // interface or without device events are skipped.
                if (taskConfigurationObj == null)
                    continue;

                if (taskConfigurationObj.SystemEventList.Count <= 0)
                    continue;

                ITargetTaskInfo6 targetTaskInfo = taskConfigurationObj.GetITargetTaskInfo() as ITargetTaskInfo6;
                if (targetTaskInfo == null)
                    continue;

                ICollection<ISysEvent> deviceSystemEventList = targetTaskInfo.SystemEventList;
                if ((deviceSystemEventList == null) || (deviceSystemEventList.Count <= 0))
                    continue;

                // Read for modification after UpdateTaskGroups has saved, so the group merge is
                // not overwritten by this save.
                ITaskConfigObject4 modifiedObj = APEnvironment.ObjectMgr.GetObjectToModify(e.ProjectHandle, tcGuid).Object as ITaskConfigObject4;

                foreach (ISysEvent deviceSysEvent in deviceSystemEventList)
                {
                    foreach (ISysEvent modifiedSysEvent in modifiedObj.SystemEventList)
                    {
                        // Matching is decided by IsEqualEvent; each matched stored event is edited
                        // in place, and one SetObject below saves them all.
                        if (modifiedSysEvent.IsEqualEvent(deviceSysEvent))
                        {
                            modifiedSysEvent.Description = deviceSysEvent.Description;
                            modifiedSysEvent.Eventname = deviceSysEvent.Eventname;
                            modifiedSysEvent.ParameterStruct = deviceSysEvent.ParameterStruct;
                            modifiedSysEvent.Library = deviceSysEvent.Library;
                        }
                    }
                }

                APEnvironment.ObjectMgr.SetObject(modifiedObj.MetaObject, true, null);
            }
        }

        /// <summary>
        /// Recursive walk over stubs only. A child is collected if it implements ITaskConfigObject4
        /// and descended into if it is an application or PLC logic object; GUIDs are appended in
        /// visit order.
        /// </summary>
        static void CollectTaskConfigurationGuids(IMetaObjectStub most, List<Guid> guids)
        {
            foreach (Guid childGuid in most.SubObjectGuids)
            {
                IMetaObjectStub childMOSS = APEnvironment.ObjectMgr.GetMetaObjectStub(most.ProjectHandle, childGuid);
                if (typeof(ITaskConfigObject4).IsAssignableFrom(childMOSS.ObjectType))
                {
                    guids.Add(childGuid);
                }

                if (typeof(IApplicationObject).IsAssignableFrom(childMOSS.ObjectType) || typeof(IPlcLogicObject).IsAssignableFrom(childMOSS.ObjectType))
                {
                    CollectTaskConfigurationGuids(childMOSS, guids);
                }
            }
        }

        #endregion ObjectManager Events

        #region SystemEvents

        /// <summary>
        /// Orders by ComponentId, then EventId, ParameterId, ParameterVersion and finally
        /// Eventname, each step only breaking ties of the step before.
        /// </summary>
        private static int CompareSysEventsByIds(ISysEvent se1, ISysEvent se2)
        {
            int nResult = se1.ComponentId.CompareTo(se2.ComponentId);
            if (nResult == 0)
            {
                nResult = se1.EventId.CompareTo(se2.EventId);
                if (nResult == 0)
                {
                    nResult = se1.ParameterId.CompareTo(se2.ParameterId);
                    if (nResult == 0)
                    {
                        nResult = se1.ParameterVersion.CompareTo(se2.ParameterVersion);
                        if (nResult == 0)
                        {
                            nResult = se1.Eventname.CompareTo(se2.Eventname);
                        }
                    }
                }
            }
            return nResult;
        }

        /// <summary>
        /// With no active event, removes the models under every non-empty system-event id and emits
        /// nothing. Otherwise it makes sure each needed library is present, then emits the handler
        /// FB and, if no library failed, its four methods and the GVL; when a library failed, the
        /// FB body carries the errors and the method and GVL models are removed.
        /// </summary>
        private void AddSystemEventsLanguageModel(XmlTextWriter xmlwriter)
        {

            bool bActive = false;
            if (_alSysEventList != null)
            {
                foreach (ISysEvent se in _alSysEventList)
                {
                    if (((SysEvent) se).Active)
                    {
                        bActive = true;
                        break;
                    }
                }
            }

            if (bActive == false)
            {
                if (SYSEVENTS_FUNCTIONBLOCK_GUID != Guid.Empty)
                {
                    APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, SYSEVENTS_FUNCTIONBLOCK_GUID);
                }

                if (SYSEVENTS_FB_INIT_METHOD_GUID != Guid.Empty)
                {
                    APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, SYSEVENTS_FB_INIT_METHOD_GUID);
                }

                if (SYSEVENTS_FB_EXIT_METHOD_GUID != Guid.Empty)
                {
                    APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, SYSEVENTS_FB_EXIT_METHOD_GUID);
                }

                if (SYSEVENTS_EVENTCALLBACK_METHOD_GUID != Guid.Empty)
                {
                    APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, SYSEVENTS_EVENTCALLBACK_METHOD_GUID);
                }

                if (SYSEVENTS_EVENTRESETGET_PROPERTY_GUID != Guid.Empty)
                {
                    APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, SYSEVENTS_EVENTRESETGET_PROPERTY_GUID);
                }

                if (SYSEVENTS_GLOBAL_VARS_GUID != Guid.Empty)
                {
                    APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, SYSEVENTS_GLOBAL_VARS_GUID);
                }

                return;
            }
            else
            {
                // Holds the current order; the finally block puts this list back, because the sort
                // below would otherwise change the stored order.
                List<ISysEvent> alOriginalList = new List<ISysEvent>();
                foreach (ISysEvent se in _alSysEventList)
                {
                    alOriginalList.Add(se);
                }
                try
                {
                    // Sorted for the generation below; the helper builders receive this object
                    // while the list is in sorted order.
                    _alSysEventList.Sort(CompareSysEventsByIds);


                    // Maps each library name to the index of the first active event that needs it;
                    // libraries required by the target use Int16.MaxValue instead, which marks
                    // them as having no event position.
                    Dictionary<string, int> htLibs = new Dictionary<string, int>();

                    if (_targetTaskInfo != null)
                    {
                        if (_targetTaskInfo.SystemEventLibraries is ICollection<string> es)
                            foreach (string ss in es)
                            {
                                if (!htLibs.ContainsKey(ss)) htLibs.Add(ss, Int16.MaxValue);
                            }
                    }

                    string stInvalidSystemEvent = String.Empty;
                    for (int i = 0; i < _alSysEventList.Count; ++i)
                    {
                        ISysEvent se = _alSysEventList[i];
                        string library = se.Library;
                        // Only active events with a library count, and a library already listed
                        // keeps its first index.
                        if ((se.Active == true)
                            && !String.IsNullOrEmpty(library) && !htLibs.ContainsKey(library))
                        {
                            htLibs.Add(library, i);
                        }
                    }

                    foreach (string stLib in htLibs.Keys)
                    {
                        if (!InsertLibrary(stLib))
                        {
                            short position = -1;
                            int index = htLibs[stLib];
                            if (index != Int16.MaxValue)
                            {
                                position = _alSysEventList[index].Position;
                            }
                            stInvalidSystemEvent += SysEvent.GetSysEventPositionPragma(position);

                            string error = Common.I18N("SystemEvents") + Common.I18N("ErrLibraryRequired", stLib);
                            stInvalidSystemEvent += LanguageModelContents.GetErrorPragma(error) + "\r\n";
                        }
                    }

                    bool bErrorsInSysEvents = false;
                    if (stInvalidSystemEvent != string.Empty)
                    {
                        bErrorsInSysEvents = true;
                        stInvalidSystemEvent = stInvalidSystemEvent.Insert(0,"\r\n" + LanguageModelContents.GetMessageGuidPragma(_metaObject.ObjectGuid));
                    }

                    xmlwriter.WriteWhitespace("\r\n\r\n\r\n");
                
                    xmlwriter.WriteStartElement("pou");
                    xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
                    xmlwriter.WriteAttributeString("id", SYSEVENTS_FUNCTIONBLOCK_GUID.ToString());
                    xmlwriter.WriteAttributeString("name", "__SystemEventHandlerFB");
                    xmlwriter.WriteAttributeString("inhibit-online-change", XmlConvert.ToString(true));
                    // The FB is emitted whenever any event is active; its interface is told
                    // whether errors were found, and its body is either the error text or empty.
                    xmlwriter.WriteElementString("interface", SysEventHelper.CreateSystemEventHandlerInterface(this, bErrorsInSysEvents));
                    xmlwriter.WriteElementString("body", stInvalidSystemEvent);
                    xmlwriter.WriteEndElement();

                    if (bErrorsInSysEvents == false)
                    {

                        // The four methods share the FB's id as their pou-id, binding them to
                        // __SystemEventHandlerFB.
                        xmlwriter.WriteWhitespace("\r\n\r\n");

                        xmlwriter.WriteStartElement("method");
                        xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
                        xmlwriter.WriteAttributeString("id", SYSEVENTS_FB_INIT_METHOD_GUID.ToString());
                        xmlwriter.WriteAttributeString("pou-id", SYSEVENTS_FUNCTIONBLOCK_GUID.ToString());
                        xmlwriter.WriteAttributeString("name", "FB_INIT");
                        xmlwriter.WriteElementString("interface", SysEventHelper.CreateSystemEventFBInitInterface(this));
                        xmlwriter.WriteElementString("body", SysEventHelper.CreateSystemEventFBInitBody(this));
                        xmlwriter.WriteEndElement();

                        xmlwriter.WriteWhitespace("\r\n\r\n");

                        xmlwriter.WriteStartElement("method");
                        xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
                        xmlwriter.WriteAttributeString("id", SYSEVENTS_FB_EXIT_METHOD_GUID.ToString());
                        xmlwriter.WriteAttributeString("pou-id", SYSEVENTS_FUNCTIONBLOCK_GUID.ToString());
                        xmlwriter.WriteAttributeString("name", "FB_EXIT");
                        xmlwriter.WriteElementString("interface", SysEventHelper.CreateSystemEventFBExitInterface(this));
                        xmlwriter.WriteElementString("body", SysEventHelper.CreateSystemEventFBExitBody(this));
                        xmlwriter.WriteEndElement();

                        xmlwriter.WriteWhitespace("\r\n\r\n");

                        xmlwriter.WriteStartElement("method");
                        xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
                        xmlwriter.WriteAttributeString("id", SYSEVENTS_EVENTCALLBACK_METHOD_GUID.ToString());
                        xmlwriter.WriteAttributeString("pou-id", SYSEVENTS_FUNCTIONBLOCK_GUID.ToString());
                        xmlwriter.WriteAttributeString("name", "EventCallback");
                        xmlwriter.WriteElementString("interface", SysEventHelper.CreateSystemEventEventCallbackInterface(this));
                        xmlwriter.WriteElementString("body", SysEventHelper.CreateSystemEventEventCallbackBody(this));
                        xmlwriter.WriteEndElement();

                        xmlwriter.WriteWhitespace("\r\n\r\n");

                        xmlwriter.WriteStartElement("method");
                        xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
                        xmlwriter.WriteAttributeString("id", SYSEVENTS_EVENTRESETGET_PROPERTY_GUID.ToString());
                        xmlwriter.WriteAttributeString("pou-id", SYSEVENTS_FUNCTIONBLOCK_GUID.ToString());
                        xmlwriter.WriteAttributeString("name", "__getReset");
                        xmlwriter.WriteElementString("interface", SysEventHelper.CreateSystemEventResetPropertyGetInterface(this));
                        xmlwriter.WriteElementString("body", SysEventHelper.CreateSystemEventResetPropertyGetBody(this));
                        xmlwriter.WriteEndElement();

                        xmlwriter.WriteWhitespace("\r\n\r\n");

                        // The GVL is emitted only in the error-free case, together with the
                        // methods.
                        xmlwriter.WriteStartElement("global-interface");  // system event handler gvl
                        xmlwriter.WriteAttributeString("object-id", _metaObject.ObjectGuid.ToString());
                        xmlwriter.WriteAttributeString("id", SYSEVENTS_GLOBAL_VARS_GUID.ToString());
                        xmlwriter.WriteAttributeString("name", "__SystemEventGVL");
                        xmlwriter.WriteAttributeString("inhibit-online-change", XmlConvert.ToString(true));
                        xmlwriter.WriteElementString("interface", SysEventHelper.CreateSystemEventHandlerGVL(this));
                        xmlwriter.WriteEndElement();

                        xmlwriter.WriteWhitespace("\r\n\r\n");

                    }
                    else
                    {
                        // With library errors, the method and GVL models are removed, while the FB
                        // model is replaced by the error FB written above.
                        if (SYSEVENTS_FB_INIT_METHOD_GUID != Guid.Empty)
                        {
                            APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, SYSEVENTS_FB_INIT_METHOD_GUID);
                        }

                        if (SYSEVENTS_FB_EXIT_METHOD_GUID != Guid.Empty)
                        {
                            APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, SYSEVENTS_FB_EXIT_METHOD_GUID);
                        }

                        if (SYSEVENTS_EVENTCALLBACK_METHOD_GUID != Guid.Empty)
                        {
                            APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, SYSEVENTS_EVENTCALLBACK_METHOD_GUID);
                        }

                        if (SYSEVENTS_EVENTRESETGET_PROPERTY_GUID != Guid.Empty)
                        {
                            APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, SYSEVENTS_EVENTRESETGET_PROPERTY_GUID);
                        }

                        if (SYSEVENTS_GLOBAL_VARS_GUID != Guid.Empty)
                        {
                            APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(_metaObject.ProjectHandle, SYSEVENTS_GLOBAL_VARS_GUID);
                        }
                    }
                }
                finally
                {
                    // Puts the unsorted list back even when generation throws.
                    _alSysEventList = alOriginalList;
                }

                return;
            }

        }

        /// <summary>
        /// Returns true when the library is already referenced or a load ran without throwing. It
        /// returns false for a blank name, a missing device or target settings, an unparsable
        /// display name, or any exception. A successful placeholder resolution is tried as a
        /// placeholder library first, falling back to a direct load when that returns empty.
        /// </summary>
        private bool InsertLibrary(string stLib)
        {
            try
            {
                if (string.IsNullOrEmpty(stLib))
                {
                    return false;
                }

                int nProjectHandle = _metaObject.ProjectHandle;
                // Libraries are looked up and loaded under the parent of this configuration.
                Guid guidInbuilt = _metaObject.ParentObjectGuid;

                IDeviceIdentification id = GetDeviceIdentification();
                if (id == null)
                {
                    return false;
                }
                ITargetSettings ts = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(id);
                if (ts == null)
                {
                    return false;
                }

                string stAttrDefault;
                string stLibName, stLibUsedVersion;
                if (!APEnvironment.LibraryLoader.ParseDisplayName(stLib, out stLibName, out stAttrDefault, out stLibUsedVersion))
                {
                    return false;
                }

                // placeholder resolution
                ILibraryPlaceholderResolution res = APEnvironment.TryCreatePlaceholderResolution();
                bool phResolved = false;

                string s;
                if (res != null)
                {
                    s = res.ResolvePlaceholder(ts, stLibName, stLib, out stAttrDefault);
                    phResolved = !String.IsNullOrEmpty(s);
                }
                else
                {
                    s = null;
                }

                // An unresolved name falls back to the display name as given.
                if (String.IsNullOrEmpty(s))
                {
                    s = stLib;
                }

                // Loading happens only when no reference with this name and version exists under
                // the parent.
                string[] lstLibRefsFound = APEnvironment.LibraryLoader.GetReferencedLibraries(nProjectHandle, guidInbuilt, stLibName, stLibUsedVersion);
                if (lstLibRefsFound == null || lstLibRefsFound.Length == 0)
                {
                    if (phResolved)
                    {
                        if (string.IsNullOrEmpty(APEnvironment.LibraryLoader.LoadPlaceholderLibrary(stLibName, s, nProjectHandle, guidInbuilt, APEnvironment.PlaceholderResolutionTypeGuid, false)))
                        {
                            APEnvironment.LibraryLoader.LoadLibrary(s, nProjectHandle, guidInbuilt, true);
                        }
                    }
                    else
                    {
                        APEnvironment.LibraryLoader.LoadLibrary(s, nProjectHandle, guidInbuilt, true);
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same preference as HasByteSupport: the non-simulation identification when the device
        /// implements IDeviceObject5, null when there is no device.
        /// </summary>
        private IDeviceIdentification GetDeviceIdentification()
        {

            IDeviceObject deviceObject = FindDeviceObject();
            if (deviceObject == null)
            {
                return null;
            }

            IDeviceIdentification id = deviceObject.DeviceIdentification;
            IDeviceObject5 deviceObject5 = deviceObject as IDeviceObject5;
            if(deviceObject5 != null)
            {
                id = deviceObject5.DeviceIdentificationNoSimulation;
            }
            return id;
        }

        #endregion

        #region IMergeableObject Members

        /// <summary>
        /// Returns a merger only for another task configuration, and null for any other object.
        /// </summary>
        public IObjectMerger CreateMerger(IObject obj)
        {
            if (obj is ITaskConfigObject)
            {
                return new TaskConfigObjectMerger();
            }

            return null;
        }
        #endregion

        #region ITaskConfigObject5 Members

        /// <summary>
        /// Reads the cached target info without refreshing it, so it needs an earlier
        /// SetTargetTaskInfo call; GetLanguageModel makes one through CheckTaskConfig before it
        /// reaches this property.
        /// </summary>
        public bool MultiCore
        {
            get
            {
                return _targetTaskInfo.MultiCore;
            }
        }

        /// <summary>
        /// Registers the parent tasks and the device application.
        /// </summary>
        /// <param name="parentTaskGuids"></param>
        /// <param name="guidDeviceApplication"></param>
        public bool RegisterParentTasks(Guid[] parentTaskGuids, Guid guidDeviceApplication)
        {
            // Stores the array reference passed in and always returns true.
            _parentTasks = parentTaskGuids;
            _DeviceApplicationGuid = guidDeviceApplication;
            return true;
        }

        /// <summary>
        /// Removes previously registered parent tasks
        /// </summary>
        public bool UnregisterParentTasks()
        {
            // Resets both values to empty and returns false.
            _parentTasks = new Guid[] { };
            _DeviceApplicationGuid = Guid.Empty;
            return false;
        }

        public IList<Guid> ParentTasks
        {
            get
            {
                // Builds a new LList from the stored array on each read.
                return new LList<Guid>(_parentTasks);
            }
        }

        #endregion

        /// <summary>
        /// Null until target info has been built; afterwards, the settings behind the last built
        /// target info, or null when they are not an ITargetSettings.
        /// </summary>
        public ITargetSettings TargetSettings
        {
            get
            {
                if (_targetTaskInfo == null)
                    return null;
                return _targetTaskInfo.TargetSettings as ITargetSettings;
            }
        }
    }
}
