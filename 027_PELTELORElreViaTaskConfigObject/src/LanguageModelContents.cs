using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>
	/// Implements the task-checker interfaces. The instance keeps a TaskConfigObject for the checks
	/// that need target settings or task groups, such as CheckTaskName, CheckSensitivity and
	/// HasKnownInterval, while most code generators are static and take the object as an argument.
	/// </summary>
	public class LanguageModelContents
		: ITaskChecker6
		, ITaskChecker5 
		, ITaskChecker4
		, ITaskChecker3
		, ITaskChecker2
		, ITaskChecker
	{
		#region Constants

		/// <summary>
		/// Must equal the TYPE name in KIND_OF_TASK_ENUM and KIND_OF_TASK_ENUM_V351300, because
		/// every task-info struct declares its KindOf field with this type name.
		/// </summary>
		public const string KIND_OF_TASK_ENUM_NAME = "_Implicit_KindOfTask";

		/// <summary>
		/// name of the jitter distribution struct
		/// </summary>
		public const string JITTER_DISTRIBUTION_STRUCT_NAME = "_Implicit_Jitter_Distribution";
		
		/// <summary>
		/// name of the array containing the distributions
		/// </summary>
		public const string JITTER_DISTRIBUTIONS_ARRAY = "__Implicit_Jitter_Distribution_Array";
		
		/// <summary>
		/// name of the task-info struct
		/// </summary>
		public const string TASK_STRUCT_NAME = "_Implicit_Task_Info";

		/// <summary>
		/// Must equal the TYPE name in TASKGROUP_STRUCT, which the pTaskGroup field of the version
		/// 4 and 5 task structs points to.
		/// </summary>
		public const string TASKGROUP_STRUCT_NAME = "_Implicit_TaskGroup_Info";

		/// <summary>
		/// name of the struct containing the task configuration info which is passed to the setup function
		/// </summary>
		public const string TASK_CONFIG_INFO_STRUCT_NAME = "_Implicit_Task_Config_Info";
		
		/// <summary>
		/// name of the hidden pou which is calling the setup function
		/// </summary>
		public const string SETUP_CALL_POU_NAME = "__Setup__Call__POU";

		/// <summary>
		/// the setup function
		/// </summary>
		public const string SYS_SETUP_POU_NAME = "__sys__setup__tasks";
		
		/// <summary>
		/// name of string table
		/// </summary>
		public const string STRING_TABLE_NAME = "__task_string_table";

		#region IDS for hidden objects

		/// <summary>
		/// Fixed identifiers of the hidden objects; changing one of these values gives the
		/// corresponding object a different identity.
		/// </summary>
		public static readonly System.Guid KIND_OF_TASK_ENUM_GUID_OLD = new System.Guid(
		  0x44402ccb, 0x57d1, 0x47cb, 0x93, 0x1f, 0x89, 0x27, 0xa9, 0x6c, 0xac, 0x4d
		  );
		public static readonly System.Guid JITTER_DISTRIBUTION_STRUCT_GUID_OLD = new System.Guid(
		  0x8a3358f3, 0xba48, 0x4f0b, 0x8e, 0x1d, 0x75, 0x4e, 0xf6, 0xc8, 0xea, 0x72
		  );
		public static readonly System.Guid TASK_STRUCT_GUID_OLD = new System.Guid(
		  0xa9e11049, 0x5b9f, 0x42c8, 0x8c, 0xe2, 0x99, 0x73, 0xf5, 0x74, 0x91, 0xa4
		  );
		public static readonly System.Guid TASK_CONFIG_INFO_STRUCT_GUID_OLD = new System.Guid(
		  0xe988072d, 0xe1c7, 0x4ea2, 0x82, 0xd0, 0x01, 0x1a, 0xfa, 0x57, 0x7a, 0x73
		  );
		public static readonly System.Guid TASK_GLOBAL_VARS_GUID_OLD = new System.Guid(
		  0x632ad61f, 0x598f, 0x42ee, 0xa9, 0x6e, 0xaa, 0x44, 0xc1, 0x09, 0x82, 0x12
		  );
		public static readonly System.Guid SETUP_CALL_POU_GUID_OLD = new System.Guid(
		  0x215d82eb, 0x2d15, 0x4524, 0x9e, 0x78, 0xbc, 0xd1, 0x4e, 0x13, 0x85, 0x9c
		  );
		public static readonly System.Guid SYS_SETUP_POU_GUID_OLD = new System.Guid(
		  0x68ea796b, 0x115a, 0x4a5f, 0xaa, 0x98, 0xd5, 0x55, 0x24, 0x1d, 0x85, 0x11
		  );
		#endregion

		/// <summary>
		/// Maximum task name length that CheckTaskName applies when there are no target settings or
		/// the runtime version is below s_version_351000.
		/// </summary>
		internal static readonly int MAX_TASK_NAME_LEN_OLD = 19;

		/// <summary>
		/// Maximum task name length that CheckTaskName applies once the target runtime version is
		/// s_version_351000 or higher.
		/// </summary>
		internal static readonly int MAX_TASK_NAME_LEN_NEW = 49;

		/// <summary>
		/// Threshold that CheckTaskName compares the target's runtime version against to choose
		/// between the two name-length limits.
		/// </summary>
		public static System.Version s_version_351000 = new System.Version(3, 5, 10, 0);

		/// <summary>
		/// Number of Jitter Distributions the TaskObject has to store
		/// </summary>
		private const int NUM_OF_JITTER_DISTRIBUTIONS = 4;		

		#endregion

		/// <summary>
		/// reference for checks and token parsing etc.
		/// </summary>
		private TaskConfigObject _tco;

		/// <summary>
		/// Constructor for a LanguageModelContents object
		/// </summary>
		/// <param name="tco">reference to the current <see cref="TaskConfigObject"/></param>
		public LanguageModelContents(TaskConfigObject tco)			
		{
			// Kept for the instance checks; CheckTaskName, CheckSensitivity and HasKnownInterval
			// dereference it, so those methods need a non-null object.
			_tco = tco;
		}


		/// <summary>
		/// Creates a scanner which tokenizes a string,whitespaces are not skipped
		/// </summary>
		/// <returns>a scanner</returns>
		public static IScanner CreateScanner()
		{
			// The scanner is created on empty text, so every caller must call Initialize with its
			// string before reading tokens, as IsIdentifier and the Scan methods do.
			IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner("", false, false, false, false);
			// With whitespace returned as tokens, a string such as "a b" scans as identifier,
			// whitespace, identifier, so IsIdentifier rejects it instead of reading only the first
			// word.
			scanner.IncludeWhitespaces=true;
			return scanner;
		}

		public static string GetTaskPOUName(string stTaskName)
		{
			// CreateTaskVariables writes the same "CallTask__" prefix directly into
			// dwTaskEntryFunctionPointer, so a change to this format must be made there as well.
			return string.Format("CallTask__{0}", stTaskName);
		}

		public static string GetSysSetupTasksInterface()
		{
			// The setup function takes a single _Implicit_Task_Config_Info input;
			// Get_Setup_Call_Body calls it with the ig_task_config_info variable that
			// CreateTaskConfigVariables declares. The function name matches SYS_SETUP_POU_NAME.
			return "\r\n\t\t\t\t{implicit on}\r\n\t\t        {attribute 'signature_flag' := '4294967296'}\r\n\t\t\t\tFUNCTION __sys__setup__tasks : BOOL\r\n\t\t\t\tVAR_INPUT\r\n\t\t\t\t\tin: _Implicit_Task_Config_Info;\r\n\t\t\t\tEND_VAR\r\n\t\t\t\t{implicit off}\r\n\t\t\t";
		}

		/// <summary>
		/// name of the hidden enum kind of task
		/// </summary>
		public const string KIND_OF_TASK_ENUM =
			@"{attribute 'hide'}
			TYPE _Implicit_KindOfTask: 
				(_implicit_cyclic, _implicit_event, _implicit_external, _implicit_freewheeling);
			END_TYPE
			";

		/// <summary>
		/// Same enum with _implicit_parentsync added at the end. KindOfTaskToString returns that
		/// literal only when SupportNewParentSyncTaskType is set, so a configuration with that flag
		/// needs this declaration.
		/// </summary>
		public const string KIND_OF_TASK_ENUM_V351300 =
			@"{attribute 'hide'}
			TYPE _Implicit_KindOfTask: 
				(_implicit_cyclic, _implicit_event, _implicit_external, _implicit_freewheeling, _implicit_parentsync);
			END_TYPE
			";

		/// <summary>
		/// name of the hidden struct of the jitter distributions
		/// </summary>
		public const string JITTER_DISTRIBUTION_STRUCT =
			@"{attribute 'hide'}
			TYPE _Implicit_Jitter_Distribution:
			STRUCT
				wRangeMax: WORD;
				wCountJitterNeg: WORD;
				wCountJitterPos: WORD;
			END_STRUCT
			END_TYPE";

		/// <summary>
		/// name of the hidden struct of the task-info
		/// </summary>
		public const string TASK_STRUCT =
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
			END_STRUCT
			END_TYPE";

		// Used with 3.5.3.5-3.5.5
		public const string TASK_STRUCT_V3310 =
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
			END_TYPE";

		// Used with 3.5.5.0-3.5.5.60
		public const string TASK_STRUCT_V3500 =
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
			END_TYPE";

		// Used with 3.5.5.60-3.5.6.0
        public const string TASK_STRUCT_V3560 =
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
			END_TYPE";

		/// <summary>
		/// Extends the TASK_STRUCT_V3560 layout with nCoreConfigured and nCoreCurrent.
		/// CreateTaskVariables initializes both fields on 3.5.11 compilers with MultiCore
		/// (dwVersion := 3), and on 3.5.9 compilers with byte support.
		/// </summary>
		public const string TASK_STRUCT_VERSION3 =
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
			END_TYPE";

		/// <summary>
		/// CreateTaskGroupArray fills one element per task group. parrdwCoreBits points at that
		/// group's __Implicit_TaskCoreBitsArray_&lt;index&gt;, and diMaxCores is taken from the
		/// configuration's MaxCores.
		/// </summary>
		public const string TASKGROUP_STRUCT =
			@"{attribute 'hide'}
			TYPE _Implicit_TaskGroup_Info:
			STRUCT 
                 dwVersion: DWORD;
                 pszGroupName: POINTER TO STRING;
                 dwTaskGroupOptions: DWORD;
                 diMaxCores: DINT;
                 parrdwCoreBits: POINTER TO DWORD;
			END_STRUCT
			END_TYPE";


		/// <summary>
		/// Version 5 layout: adds pTaskGroup and pszParentTaskName. CreateTaskVariables writes
		/// dwVersion := 5 and initializes both fields when SupportNewParentSyncTaskType is set,
		/// with pTaskGroup set to 0 if task groups are off.
		/// </summary>
		public const string TASK_STRUCT_VERSION5 =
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
			END_TYPE";

		/// <summary>
		/// Version 4 layout: adds pTaskGroup. It matches dwVersion := 4, which CreateTaskVariables
		/// writes on 3.5.12 compilers when task groups are used.
		/// </summary>
		public const string TASK_STRUCT_VERSION4 =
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
			END_TYPE";

        /// <summary>
        /// The name pointers target WSTRING, which matches the WSTRING(50) string table that
        /// CreateTaskConfigVariables declares when bByteSupport is false. The fields after
        /// bWithinSPSTimeSlicing are WORD and DWORD members only.
        /// </summary>
        public const string TASK_STRUCT_WITHOUT_BYTE =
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
			END_TYPE";

		/// <summary>
		/// WSTRING layout in which bShouldBlock and bActive take the place of the dummy words. The
		/// cycle-control code in CreateTaskPOUBody reads and writes these two fields through
		/// pTaskInfo^.
		/// </summary>
		public const string TASK_STRUCT_WITHOUT_BYTE_V3560 =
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
			END_TYPE";

		/// <summary>
		/// This POU is added to the list of POUs of the hidden task force
		///  to make this POU exclude from download
		/// </summary>
		public const string SETUP_CALL_POU_INTERFACE =
			@"{implicit on}
			PROGRAM __Setup__Call__POU
			VAR
			END_VAR
			{implicit off}";

		/// <summary>
		/// Creates the string containlng the info about the variable _Implicit_Task_Info_Struct
		/// </summary>
		/// <param name="tco"></param>
		/// <returns></returns>
		public static string CreateTaskConfigInfoStruct(TaskConfigObject tco, bool bByteSupport)
		{
			// The two branches differ only in the element type behind pszApplicationName, which
			// must match the STRING or WSTRING string table for the same bByteSupport value. The
			// doubled braces become single braces because the text passes through String.Format.
			if (bByteSupport)
			{
                return String.Format(
                        @"{{attribute 'hide'}}
			TYPE _Implicit_Task_Config_Info:
			STRUCT
				wVersion: WORD;
				nNumOfTasks: INT;
				pszApplicationName : POINTER TO STRING;
				ptasks : POINTER TO _Implicit_Task_Info;
				(*TODO sysvars*)
				(*TODO eventtasks*)
			END_STRUCT
			END_TYPE
			",
                        tco.TasksNotExcludedFromBuild.Length - 1);
			}
			else
			{
				return String.Format(
					@"{{attribute 'hide'}}
					TYPE _Implicit_Task_Config_Info:
					STRUCT
						wVersion: WORD;
						nNumOfTasks: INT;
						pszApplicationName : POINTER TO WSTRING;
						ptasks : POINTER TO _Implicit_Task_Info;
						(*TODO sysvars*)
						(*TODO eventtasks*)
					END_STRUCT
					END_TYPE
					",
					tco.TasksNotExcludedFromBuild.Length - 1);
			}
		}

		/// <summary>
		/// Converts a <see cref="KindOfTask"/> into a string which will be the corresponding value in the hidden enum <see cref="KIND_OF_TASK_ENUM"/>
		/// </summary>
		/// <param name="kindoftask">a kindoftask</param>
		/// <returns>the string</returns>
		public static string KindOfTaskToString(TaskConfigObject tco, KindOfTask kindoftask)
		{ 
			// Interrupt and Status tasks both map to _implicit_event. ParentSync maps to
			// _implicit_parentsync only when the configuration supports the new task type, and to
			// _implicit_event otherwise. Any other value returns "ERROR", which is not a literal
			// of the enum.
			switch (kindoftask)
			{ 
				case KindOfTask.Cyclic:			return "_implicit_cyclic";			
				case KindOfTask.Freewheeling:	return "_implicit_freewheeling";
				case KindOfTask.Interrupt:		return "_implicit_event";
				case KindOfTask.External:		return "_implicit_external";
				case KindOfTask.Status:			return "_implicit_event";
				case KindOfTask.ParentSync:		if (tco.SupportNewParentSyncTaskType)
													return "_implicit_parentsync";
												return "_implicit_event";
				default://this should never happen, invalid kind of task
					return "ERROR";
			}
		}

		public static string CreateTaskPOUInterface( string stTaskName, bool bGenerateWithCycleControl, bool bSimpleTaskConfig)
		{
			StringBuilder sb = new StringBuilder();
			// For a task named "Fast" with cycle control, the result declares FUNCTION
			// CallTask__Fast: BOOL with the ptaskinfo and papplicationinfo inputs, followed by an
			// empty VAR block.
			string stPouName = GetTaskPOUName(stTaskName);
			if( bSimpleTaskConfig)
			{
                // In the simple task configuration, the function also gets the pou_flag attribute
                // that the event function interface uses as well.
                sb.Append(@"{implicit on}
				  {attribute 'signature_flag' := '4294967296'}
					  {attribute 'pou_flag' := '1'}
				  FUNCTION ");
			}
			else
			{
				sb.Append(@"{implicit on}
					  {attribute 'signature_flag' := '4294967296'}
					  FUNCTION ");        
			}

			sb.Append(stPouName);
			sb.Append(": BOOL\r\n");
			// The body from CreateTaskPOUBody refers to these inputs as pTaskInfo and
			// pApplicationInfo, which match because IEC identifiers ignore case. This flag must
			// therefore agree with the bGenerateWithCycleControl value passed to the body builder.
			if(bGenerateWithCycleControl)
			{
				sb.Append("VAR_INPUT\r\n");
				sb.Append("\tptaskinfo: POINTER TO _IMPLICIT_TASK_INFO;\r\n");
				sb.Append("\tpapplicationinfo: POINTER TO _IMPLICIT_APPLICATION_INFO;\r\n");
				sb.Append("END_VAR\r\n");
			}
			sb.Append(@"
				  VAR
                  END_VAR
				  {implicit off}");
			return sb.ToString();
		}

		public string CreateTaskPOUBody( ITaskObject task, int iTaskIndex, TaskConfigObject tco, bool bGenerateWithCycleControl)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(GetMessageGuidPragma(task));
			bool bEnabledImplicit = false;
			if(APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 4, 5, 70) && !APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 0, 0))
			{
				bEnabledImplicit = true;
			}

			if(APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 4, 0) || bEnabledImplicit)
			{
				sb.Append("{implicit on}");
			}
			
			// A task that is marked Implicit, or that allows being empty, skips the no-POU
			// warning. Both properties are read through optional interfaces, so a task object that
			// implements neither counts as non-implicit.
			bool bImplicit = false;
			ITaskObject2 task2 = task as ITaskObject2;
			if(task2 != null && task2.Implicit == true)
			{
				bImplicit = true;
			}
			ITaskObject6 task6 = task as ITaskObject6;
			if(task6 != null && task6.AllowEmpty == true)
			{
				bImplicit = true;
			}
			if(task.POUs.Count == 0 && (bImplicit == false))
			{
				sb.Append(GetPositionPragma(PositionInfo.DummyCode));
				string stWarning = GetWarningPragma(String.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources),"WrnNoPouDefined"), task.Name));
				sb.Append(stWarning);
				sb.Append(";");
		
			}
			else
			{
				// The zero-interval warning applies only to cyclic tasks. The interval is tried
				// first as a TIME literal ("T#0ms" gives 0) and then as a plain integer ("0");
				// identifiers and text that cannot be parsed give no warning. The POUs are still
				// called after the warning.
				if(task.KindOf == KindOfTask.Cyclic)
				{
					bool bIsZero = false;
					uint uiInterval = 0;
					if(ScanDuration(task.Interval, out uiInterval))
					{
						if(uiInterval == 0)
						{
							bIsZero = true;
						}
					}
					else if(ScanDWORD(task.Interval, out uiInterval))
					{
						if(uiInterval == 0)
						{
							bIsZero = true;
						}
					}
					if(bIsZero == true)
					{
						sb.Append(GetPositionPragma(PositionInfo.Interval));
						string stWarning = GetWarningPragma(
							String.Format(APEnvironment.Engine.ResourceManager.GetString(
							typeof(Resources), "WrnTaskIntervalZero"), task.Name));
						sb.Append(stWarning);
						sb.Append(";");					
					}
				}
				bool bCycleControl = APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 6, 0) 
					&& bGenerateWithCycleControl;								

				if(bCycleControl)
				{
					// From 3.5.13 the task marks itself active and issues a memory barrier before
					// it reads bShouldBlock. Older compilers read bShouldBlock first and set
					// bActive only in the ELSE branch. In both cases the IF opened here is closed
					// after the POU calls, where bActive is reset.
					if(APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 13, 0))
					{
						sb.AppendLine("pTaskInfo^.bActive := TRUE;");
						sb.AppendLine("__MEMORYBARRIER();");
						sb.AppendLine("IF pTaskInfo^.bShouldBlock THEN");
						sb.AppendLine("pTaskInfo^.bActive := FALSE;");
						sb.AppendLine("ELSE");
					}
					else
					{
						sb.AppendLine("IF pTaskInfo^.bShouldBlock THEN");
						sb.AppendLine("pTaskInfo^.bActive := FALSE;");
						sb.AppendLine("ELSE");
						sb.AppendLine("pTaskInfo^.bActive := TRUE;");
					}
				}

				foreach (IPouObject pouInfo in task.POUs)
				{
					// The POU call is chosen by conditional compilation. If the POU has a
					// pApplicationInfo variable, it receives both pointers; otherwise it is called
					// without arguments, and only while pApplicationInfo^.udState is not 2.
					if(bGenerateWithCycleControl)
					{
						string stAppInfo = String.Format("{0}.pApplicationInfo", pouInfo.Name);
						sb.Append("{IF defined(variable :" + stAppInfo + ")}");
						// The POU id serves as the position, so that a compiler message about this
						// call refers to the POU entry in the task.
						sb.Append(GetPositionPragma(pouInfo.Id));
						sb.Append(pouInfo.Name).Append("(pTaskInfo := pTaskInfo, pApplicationInfo := pApplicationInfo);\r\n");
						sb.Append("{ELSE}\r\n");
						sb.Append("if (pApplicationInfo^.udState <> 2) then\r\n");
						sb.Append(GetPositionPragma(pouInfo.Id));
						sb.Append(pouInfo.Name).Append("();\r\n");
						sb.Append("end_if\r\n");
						sb.Append("{END_IF}\r\n");
					}
					else
					{
						sb.Append(GetPositionPragma(pouInfo.Id));
						sb.Append(pouInfo.Name).Append("();\r\n");
					}
				}				
				if(bCycleControl)
				{
					sb.AppendLine("pTaskInfo^.bActive := FALSE;");
					sb.AppendLine("END_IF");
				}

			}
			return sb.ToString();
			
		}

		public bool CheckTaskName(string stName, out string stMessage)
		{
			// The checks run in a fixed order: length limit first, then identifier syntax, then
			// reserved names; the first failure sets stMessage and returns false.
			stMessage = String.Empty;
			int nMaxLen = MAX_TASK_NAME_LEN_OLD;
			// Without target settings the older limit of 19 characters applies.
			if (_tco.TargetSettings != null)
			{
				Version version = new System.Version(LocalTargetSettings.RuntimeVersion.GetStringValue(_tco.TargetSettings));
				if (version >= s_version_351000)
				{
					nMaxLen = MAX_TASK_NAME_LEN_NEW;
				}
			}
			if (stName.Length > nMaxLen)
			{
				stMessage = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TaskNameTooLong");
				// The resource text has a placeholder that receives the limit that was applied, so
				// the user sees either 19 or 49.
				stMessage = String.Format(stMessage, nMaxLen);
				return false;
			}

			IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(stName, true, true, true, true);
			System.Diagnostics.Debug.Assert(scanner != null);

			IToken token;
			// Match reports how much of the name matched an identifier; a result of zero means the
			// name does not begin with an identifier.
			bool bResult = scanner.Match(TokenType.Identifier, true, out token) > 0;
			if (!bResult)
			{
				stMessage = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources),"ErrIdentifierExpected");
				stMessage = String.Format(stMessage, stName);
			}
			else
			{
				string stValue = scanner.GetIdentifier(token);
				// SYSTEM and POOL are rejected regardless of case, so "system" and "Pool" fail
				// just like "SYSTEM".
				if (stValue == null || stValue.Length == 0 ||
					stValue.ToUpperInvariant() == "SYSTEM" ||
					stValue.ToUpperInvariant() == "POOL")
				{
					stMessage = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources),"ErrTaskNameNotAllowed");
					stMessage = String.Format(stMessage, stName);
					bResult = false;
				}
			}
			return bResult;
		}

		public bool CheckTaskName(string stName)
		{
			// This overload checks only the identifier shape with IsIdentifier; it applies no
			// length limit, no reserved names and no message.
			if (IsIdentifier(stName) == false)
			{
				return false;
			}
			return true;
		}

		public bool CheckPOUName(string stName)
		{
			if (IsIdentifier(stName) == false)
			{
				return false;
			}
			return true;
		}

		public bool CheckPriority(string stPriority, int nMin, int nMax)
		{
			int nPriority = 0;
			// A priority is either an integer literal within the inclusive range nMin..nMax or an
			// identifier, which is accepted without a range check. With 0..31, "5" passes and "32"
			// fails.
			if (ScanDINT(stPriority, out nPriority))
			{
				if (nMin > nPriority || nMax < nPriority)
				{
					return false;
				}
			}
			else if (IsIdentifier(stPriority) == false)
			{
				return false;
			}
			return true;
		}

		public bool CheckEvent(string stEvent)
		{
			// The event must be a single operand followed directly by EOF, and only a variable, a
			// component access or an index access counts. "bTrigger", "GVL.bStart" and "arr[2]"
			// qualify; any text left after the operand fails the EOF check.
			IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(stEvent, true, true, true, true);
			IToken token;
			IParser parser = APEnvironment.LanguageModelMgr.CreateParser(scanner);
			IExpression expr = parser.ParseOperand();
			if (expr != null && scanner.GetNext(out token) == TokenType.EOF)
			{
				if (expr is IVariableExpression || expr is ICompoAccessExpression || expr is IIndexAccessExpression)
				{
					return true;
				}
			}
			return false;
		}

		public bool CheckSensitivity(string stSensitivity)
		{
			uint u = 0;
			// The sensitivity must be a DWORD literal or an identifier. For an identifier, u stays
			// 0, so only literal values are compared against the target maximum below.
			if ( (ScanDWORD(stSensitivity, out u) == false) && (IsIdentifier(stSensitivity) == false) )
			{
				return false;
			}
			else
			{
				// Without target task information there is no upper bound, and any literal or
				// identifier passes.
				NewTargetTaskInfo tti = _tco.SetTargetTaskInfo();
				if (tti == null)
					return true;
				if ((long)u > tti.MaxWatchDogSensitivity)
				{
					return false;
				}
			}
			return true;
		}

		public bool CheckInterval(string stInterval, string stIntervalUnit)
		{
			// Applies no minimum, a maximum of uint.MaxValue µs and no modulo constraint.
			return CheckInterval(stInterval, stIntervalUnit, 0, uint.MaxValue, 0);
		}

		public bool CheckInterval(string stInterval, string stIntervalUnit, uint uiMinInterval, uint uiMaxInterval, uint uiModuloInterval)
		{
			ulong u64Dummy = 0;
			return CheckInterval(stInterval, stIntervalUnit, uiMinInterval, uiMaxInterval, uiModuloInterval, out u64Dummy);
		}

		public bool CheckInterval(string stInterval, string stIntervalUnit, uint uiMinInterval, uint uiMaxInterval, uint uiModuloInterval, out ulong ulInterval)
		{
			// The values compared and returned are in microseconds. A TIME literal is scaled from
			// milliseconds to microseconds, a plain integer is read in the given unit ("µs" or
			// "ms", any other unit fails), and an identifier passes without a range check and
			// leaves ulInterval at 0.
			uint u = 0;
			ulong uldummy = 0;
			ulInterval = 0;
			if (ScanDuration(stInterval, out u) == true)
			{
				uldummy = u * 1000UL;
				// The out value is the µs value, as in the integer branch below.
				ulInterval = uldummy;
				// The bounds are inclusive, and the modulo is given in milliseconds. Example:
				// "T#10ms" gives 10000 µs, which passes with min 1000, max 1000000 and modulo 2,
				// because 10000 % 2000 is 0.
				if (uldummy > (ulong)uiMaxInterval || uldummy < (ulong)uiMinInterval || uiModuloInterval > 0 && (uldummy % (ulong)(uiModuloInterval * 1000) != 0) )
				{
					return false;
				}
			}
			else if (ScanDWORD(stInterval, out u) == true)
			{
				// The unit strings are compared exactly; "us" or "MS" reach the else branch and
				// fail.
				if (stIntervalUnit == "µs") 
				{
					uldummy = u;
					ulInterval = uldummy;
				}
				else if (stIntervalUnit == "ms")
				{
					uldummy = u * 1000UL;
					ulInterval = uldummy;
				}
				else 
				{
					return false;
				}
				if (uldummy > (ulong)uiMaxInterval || uldummy < (ulong)uiMinInterval || uiModuloInterval > 0 && (uldummy % (ulong)(uiModuloInterval * 1000) != 0) )
				{
					return false;
				}
			}
			else if (IsIdentifier(stInterval) == false)
			{
				// Text that is neither a duration nor an integer must at least be an identifier,
				// for example the name of a constant, whose value is not checked here.
				return false;
			}
			return true;
		}

		public bool CheckSystemTick(string stInterval, string stIntervalUnit, uint uiSystemTickUs)
		{
			// The interval in µs must be a multiple of the system tick: 10000 µs with a 1000 µs
			// tick passes, 1500 µs fails. An interval that cannot be read yields 0 and passes.
			// uiSystemTickUs must not be 0, because the modulo by zero throws
			// DivideByZeroException.
			if (GetIntervalUs(stInterval, stIntervalUnit) % uiSystemTickUs != 0)
			{
				return false;
			}
			return true;
		}

		public string GetIntervalText(string stIntervalIn, string stIntervalUnit)
		{
			string stInterval;
			uint u = 0;
			// Produces the text written into generated initializers. "T#20ms" gives "20000", and
			// "5" with "ms" gives "5000". An identifier, or an integer with an unknown unit, is
			// returned unchanged, so the generated code then refers to the named constant.
			if (ScanDuration(stIntervalIn, out u) == true)
			{
				u *= 1000;
				stInterval = u.ToString();
			}
			else if (ScanDWORD(stIntervalIn, out u) == true)
			{
				if (stIntervalUnit == "µs") 
				{
					stInterval = u.ToString();
				}
				else if (stIntervalUnit == "ms") 
				{
					u *= 1000;
					stInterval = u.ToString();
				}
				else 
					stInterval = stIntervalIn;
			}
			else
				stInterval = stIntervalIn;
			return stInterval;
		}
		public uint GetIntervalUs(string stIntervalIn, string stIntervalUnit)
		{
			uint uiInterval;
			// Numeric counterpart of GetIntervalText. It returns 0 for identifiers, unknown units
			// and text that cannot be parsed, so callers cannot tell those cases apart from a zero
			// interval.
			if (ScanDuration(stIntervalIn, out uiInterval) == true)
				return uiInterval * 1000;
			else if (ScanDWORD(stIntervalIn, out uiInterval) == true)
			{
				if (stIntervalUnit == "µs") 
				{
					return uiInterval;
				}
				if (stIntervalUnit == "ms") 
					return uiInterval * 1000;
			}
			return 0;
		}

		#region EventFunction

		public static string EventFunctionName(ITaskObject task)
		{
			// EventFunctionName, CreateEventFunctionInterface, CreateEventFunctionBody and
			// GetEventFunctionAddress all test NeedsEventFunction first, so for a task without
			// event text they produce empty text or "0" consistently.
			if(!NeedsEventFunction(task))
				return String.Empty;
			else
				return string.Format("__Event__Function__{0}",task.Name);
		}

		public static string CreateEventFunctionInterface(ITaskObject task)
		{
			if(!NeedsEventFunction(task))
				return String.Empty;
			StringBuilder sb = new StringBuilder();
			sb.Append("{implicit on}\r\n");
			string stPouFlag = 	1.ToString();
			// The pou_flag attribute is set to "1" on every generated event function.
			string stAttri = "{attribute 'pou_flag' := '" + stPouFlag + "'}\r\n";
			sb.Append(stAttri);

			// Status tasks return the current event level and need no locals. The edge-detecting
			// variants keep __OldVal in VAR_STAT, so its value survives from one call to the next.
			// From 3.5.13 a temporary __CurVal also holds the event value, so the expression is
			// evaluated once per call.
			if(task.KindOf == KindOfTask.Status)
			{
				sb.AppendFormat(@"FUNCTION {0} : BOOL
			VAR_INPUT
			END_VAR", EventFunctionName(task));
				sb.Append("{implicit off}\r\n");
			} 
			else if(APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 13, 0)) 
			{
				sb.AppendFormat(@"FUNCTION {0} : BOOL
			VAR_INPUT
			END_VAR
			VAR
				__CurVal : BOOL := FALSE;
			END_VAR
			VAR_STAT
				__OldVal : BOOL := FALSE;
			END_VAR", EventFunctionName(task));
				sb.Append("{implicit off}\r\n");
			}
			else
			{
				sb.AppendFormat(@"FUNCTION {0} : BOOL
			VAR_INPUT
			END_VAR
			VAR_STAT
				__OldVal : BOOL := FALSE;
			END_VAR", EventFunctionName(task));
				sb.Append("{implicit off}\r\n");
            }
			return sb.ToString();
		}
		internal static string GetTaskEvent(ITaskObject task)
        {
            // A ParentSync task always gets the constant FALSE as its event, so it always has an
            // event function, whatever its Event property holds.
            if(task.KindOf == KindOfTask.ParentSync)
                return "FALSE";

            // A null Event becomes the empty string, which NeedsEventFunction reads as "no event
            // function".
            if(task.Event == null)
                return string.Empty;
            return task.Event;
        }

		public static string CreateEventFunctionBody(ITaskObject task)
		{
			if(!NeedsEventFunction(task))
				return String.Empty;
			StringBuilder sb = new StringBuilder();
			sb.Append(GetMessageGuidPragma(task));
			sb.Append("{implicit on}\r\n");
			string stPosPragma = GetPositionPragma(PositionInfo.Event);
			sb.Append(stPosPragma);

			if(task.KindOf == KindOfTask.Status)
			{
				sb.AppendFormat(@"
			// do not check for rising edge, just for status of event
			{1} := {2}{0};
			", GetTaskEvent(task), EventFunctionName(task), stPosPragma);	
			}
			else if(APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 13, 0))
                sb.AppendFormat(@"
			__CurVal := {2}{0};
			// do check for rising edge
			IF NOT (__OldVal) AND (__CurVal) THEN
				{1} := TRUE;
			END_IF
			__OldVal := __CurVal;
			", GetTaskEvent(task), EventFunctionName(task), stPosPragma);
			else
				sb.AppendFormat(@"
			// do check for rising edge
			IF NOT (__OldVal) AND ({2}{0}) THEN
				{1} := TRUE;
			END_IF
			__OldVal := ({2}{0});
			{1} := {1};
			", GetTaskEvent(task), EventFunctionName(task), stPosPragma);
			sb.Append("{implicit off}\r\n");
			return sb.ToString();
		}

		public static bool NeedsEventFunction(ITaskObject task)
		{
			// True for every ParentSync task, and for other tasks only when the Event property is
			// non-null and non-empty.
			return GetTaskEvent(task) != string.Empty;
		}

		public static string GetEventFunctionAddress(ITaskObject task)
		{
			// This text becomes the dwEventFunctionPointer initializer in CreateTaskVariables,
			// either "0" or ADR(__Event__Function__<task name>).
			if(!NeedsEventFunction(task))
				return "0";
			else
				return string.Format("ADR({0})",EventFunctionName(task));
		}
		#endregion

		public static string GetErrorPragma(string stError)
		{
			// A null argument throws ArgumentNullException.
			if (stError == null) throw new ArgumentNullException("stError");
			StringBuilder sb = new StringBuilder(stError.Length);
			foreach (char c in stError)
			{
				if (c == '\'')
				{
					sb.Append(@"$'");
				}
				else
				{
					sb.Append(c);
				}
			}
			return "{error '" + sb.ToString() + "'}";
		}

		protected static string GetWarningPragma(string stWarning)
		{
			if (stWarning == null) throw new ArgumentNullException("stError");
			StringBuilder sb = new StringBuilder(stWarning.Length);
			foreach (char c in stWarning)
			{
				if (c == '\'')
				{
					sb.Append(@"$'");
				}
				else
				{
					sb.Append(c);
				}
			}
			return "{warning '" + sb.ToString() + "'}";		
		}

		public static string GetPositionPragma(PositionInfo posinfo)
		{
			short nPosition = (short) posinfo;
			return "{p " + nPosition.ToString() + "}\r\n";

		}

		public static string GetPositionPragma(long lPosition)
		{
			// Used with POU ids in CreateTaskPOUBody and with explicit positions in GetErrorLine.
			return "{p " + lPosition.ToString() + "}\r\n";
		}


		

		#region Functions that create code for each task
		/// <summary>
		/// fills the global task config variables, the task information variables and the task-pointer array
		/// into the declaration of the hidden object f.e. the TaskConfiguration POU
		/// </summary>
		/// <returns></returns>
		private string CreateTaskVariables(TaskConfigObject tco, ArrayList alVariableNames, ArrayList alStringTable,
            out int nNumOfJitterDistributions, bool bProfilingSupported, bool bSimpleTaskConfig, 
			bool bSimulationMode,
			bool bByteSupport)
		{
			// The jitter count starts at 0 and grows by NUM_OF_JITTER_DISTRIBUTIONS for each task
			// with a known interval, and each such task points at the start of its own slice.
			// Example: tasks A (known), B (unknown) and C (known) give A index 0, B pointer 0 and
			// C index 4, with a final count of 8.
			nNumOfJitterDistributions = 0;
			StringBuilder sb = new StringBuilder();			
            IProfiler2 profilerMgr = null;
			if (bProfilingSupported)
			{
				// The profiler is looked up only when profiling is supported. If it does not
				// implement IProfiler2, the cast yields null and every task gets bProfilingTask :=
				// FALSE.
				profilerMgr = APEnvironment.ProfilerMgr.GetProfiler(tco.MetaObject.ParentObjectGuid, tco.MetaObject.ProjectHandle) as IProfiler2;
			}

			for (int i = 0; i < tco.TasksNotExcludedFromBuild.Length; i++)
			{
				// Tasks are processed in TasksNotExcludedFromBuild order, and this order carries
				// through alVariableNames into the ptasks array.
				ITaskObject5  task = tco.TasksNotExcludedFromBuild[i] as ITaskObject5;
				//set the passed message Guids 
				//every task gets its own message guid here
				//the messageguid for a task has to be added to the list of message fields above each task information variable					
				sb.Append(GetMessageGuidPragma(task));

				
				StringBuilder sbInitializedValues = new StringBuilder();
				
				#region Initialize fields of the task info struct
                string stProfilingTask = "FALSE";
                if (profilerMgr != null)
                {
                    if (profilerMgr.CurrentTaskGuid == task.MetaObject.ObjectGuid)
                    {
                        stProfilingTask = "TRUE";
                    }
                }
				sbInitializedValues.AppendFormat("{0} bProfilingTask := {1},", 
					GetPositionPragma(PositionInfo.Version), stProfilingTask);
                // dwVersion is chosen as follows. With parent-sync support it is 5. Otherwise a
                // 3.5.12 compiler gives 4 with task groups and 2 without; a 3.5.11 compiler gives
                // 3 with MultiCore and 2 without; 3.3.1 and later give 2; anything older gives 1.
                // The core and group fields further down follow the same branches.
                if (tco.SupportNewParentSyncTaskType)
                {
                    sbInitializedValues.AppendFormat("{0} dwVersion := 5,", GetPositionPragma(PositionInfo.Version));
                }
                else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 12, 0))
				{
                    if (tco.UseTaskGroups)
                    {
                        sbInitializedValues.AppendFormat("{0} dwVersion := 4,", GetPositionPragma(PositionInfo.Version));
                    }
                    else
                    {
                        sbInitializedValues.AppendFormat("{0} dwVersion := 2,", GetPositionPragma(PositionInfo.Version));
                    }
				}
                else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 11, 0))
                {
                    if (tco.MultiCore)
                    {
                        sbInitializedValues.AppendFormat("{0} dwVersion := 3,", GetPositionPragma(PositionInfo.Version));
                    }
                    else
                    {
                        sbInitializedValues.AppendFormat("{0} dwVersion := 2,", GetPositionPragma(PositionInfo.Version));
                    }
                }
                else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 3, 1, 0))
				{
					sbInitializedValues.AppendFormat("{0} dwVersion := 2,", GetPositionPragma(PositionInfo.Version));
				}
				else
				{
					sbInitializedValues.AppendFormat("{0} dwVersion := 1,", GetPositionPragma(PositionInfo.Version));
				}
				// Each string is added to the table first, and the pointer then uses Count - 1,
				// the index of the entry just added. Index 0 holds the application name and the
				// group names come next, so without task groups the first task's name sits at
				// index 1.
				alStringTable.Add("'" + task.Name + "'");
				sbInitializedValues.AppendFormat("{0} pszName := ADR({1}[{2}]),"
					, GetPositionPragma(PositionInfo.Name), STRING_TABLE_NAME, alStringTable.Count - 1);

				sbInitializedValues.AppendFormat("{0} nPriority := {1},",GetPositionPragma(PositionInfo.Priority),task.Priority);				
				sbInitializedValues.AppendFormat("{0} KindOf := {1},", GetPositionPragma(PositionInfo.KindOf),KindOfTaskToString(tco, task.KindOf));
				sbInitializedValues.AppendFormat("{0} bWatchdog := {1},", GetPositionPragma(PositionInfo.Version), task.Watchdog.Enabled ? "TRUE" : "FALSE");
				// Only interrupt, status and parent-sync tasks get an event function pointer. Even
				// for these, GetEventFunctionAddress returns "0" when the task has no event text.
				if (task.KindOf == KindOfTask.Interrupt || task.KindOf == KindOfTask.Status || task.KindOf == KindOfTask.ParentSync)
				{
					sbInitializedValues.AppendFormat("{0} dwEventFunctionPointer := {1},", 
						GetPositionPragma(PositionInfo.Event),GetEventFunctionAddress(task));
				}
				else
				{
					sbInitializedValues.AppendFormat("{0} dwEventFunctionPointer := 0,", GetPositionPragma(PositionInfo.Event));
				}
				// The name of an external event goes into the same string table, and the field
				// points at that entry.
				if (task.KindOf == KindOfTask.External)
				{
					alStringTable.Add("'" + task.ExternalEvent + "'");
					sbInitializedValues.AppendFormat("{0} pszExternalEvent := ADR({1}[{2}]),",
						GetPositionPragma(PositionInfo.ExternalEvent), 
						STRING_TABLE_NAME, alStringTable.Count - 1);
				}
				else
				{
					sbInitializedValues.AppendFormat("{0} pszExternalEvent := 0,", GetPositionPragma(PositionInfo.ExternalEvent));
				}
				// In the simple configuration, a task with exactly one POU points straight at that
				// POU, and any other task points at its CallTask__ function. The full
				// configuration points at __cycle__code__<task name>.
				if (bSimpleTaskConfig)
				{
					if(task.POUs.Count == 1)
					{
						sbInitializedValues.AppendFormat("{0} dwTaskEntryFunctionPointer := ADR({1}),",
							GetPositionPragma(PositionInfo.Name),task.POUs[0].Name);
					}
					else
					{
						sbInitializedValues.AppendFormat("{0} dwTaskEntryFunctionPointer := ADR(CallTask__{1}),",
						GetPositionPragma(PositionInfo.Name),task.Name);
					}
				}
				else
				{
					sbInitializedValues.AppendFormat("{0} dwTaskEntryFunctionPointer := ADR(__cycle__code__{1}),",
						GetPositionPragma(PositionInfo.Name), task.Name);
				}				

				// Outside simulation, the watchdog time is the text from GetIntervalText, either
				// microseconds or a constant name. The sensitivity text is inserted as it stands.
				if (task.Watchdog.Enabled)
				{
					if (bSimulationMode)
					{
						// In simulation the watchdog time is at least 1000000 µs, or ten times the
						// configured value if that is larger. For example, 200 ms becomes "200000"
						// µs, times 10 gives 2000000. If the text cannot be parsed as a number,
						// uiConfiguredTime stays 0 and the floor of 1000000 is used.
						uint uiWatchdogTime = 1000000;
						uint uiConfiguredTime = 0;
						try
						{
							// uint.Parse throws on identifier or empty text; the empty catch keeps
							// the configured time at 0 in that case.
							uiConfiguredTime = uint.Parse(GetIntervalText(task.Watchdog.Time, task.Watchdog.TimeUnit));
						}
						catch {}
						// uiConfiguredTime * 10 is unsigned arithmetic and wraps if the configured time exceeds
						// uint.MaxValue / 10.
						uiWatchdogTime = Math.Max(uiWatchdogTime, uiConfiguredTime * 10);
						sbInitializedValues.AppendFormat("{0} dwWatchdogTime := {1},", GetPositionPragma(PositionInfo.WatchdogTime), uiWatchdogTime);
					}
					else
						sbInitializedValues.AppendFormat("{0} dwWatchdogTime := {1},", GetPositionPragma(PositionInfo.WatchdogTime), 
                            GetIntervalText(task.Watchdog.Time, task.Watchdog.TimeUnit));
					sbInitializedValues.AppendFormat("{0} dwWatchdogSensitivity := {1},", GetPositionPragma(PositionInfo.WatchdogSensitivity),task.Watchdog.Sensitivity);
				}
				else
				{
					sbInitializedValues.AppendFormat("{0} dwWatchdogTime := 0,", GetPositionPragma(PositionInfo.WatchdogTime));
					sbInitializedValues.AppendFormat("{0} dwWatchdogSensitivity := 0,", GetPositionPragma(PositionInfo.WatchdogSensitivity));
				}
				
				// Only tasks with a known interval receive an interval value and jitter slots; all
				// other tasks get zeros and a null jitter pointer.
				if (Common.HasKnownInterval(tco, task)) 
				{
					sbInitializedValues.AppendFormat("{0} dwInterval := {1},", GetPositionPragma(PositionInfo.Interval), GetIntervalText(task.Interval, task.IntervalUnit));
					sbInitializedValues.AppendFormat("wNumOfJitterDistributions := {0},", NUM_OF_JITTER_DISTRIBUTIONS);
					//write reference for the jitter array to pointer token
					sbInitializedValues.AppendFormat("pJitterDistribution := ADR({0}[{1}])", JITTER_DISTRIBUTIONS_ARRAY, 
						nNumOfJitterDistributions);
					nNumOfJitterDistributions += NUM_OF_JITTER_DISTRIBUTIONS;
				}
				else
				{
					sbInitializedValues.AppendFormat("{0} dwInterval := 0,", GetPositionPragma(PositionInfo.Interval));
					sbInitializedValues.Append("wNumOfJitterDistributions := 0,");
					sbInitializedValues.Append("pJitterDistribution := 0");
				}

				// pJitterDistribution is written without a trailing comma, so this field and every
				// later field begins with ", ", which keeps the aggregate initializer well formed.
				string stWithin = "FALSE";
				if(task.WithinSPSTimeSlicing)
					stWithin = "TRUE";
				sbInitializedValues.AppendFormat(", {0} bWithinSPSTimeSlicing := {1}", 
					GetPositionPragma(PositionInfo.Version), stWithin);
                // With task groups, nCoreConfigured takes the group's core when the group exists
                // and the task's own core otherwise. pTaskGroup indexes the first group with a
                // matching name and falls back to 0. Example: with groups ["IEC", "Fast"], a task
                // in group "Fast" gets index 1.
                if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 12, 0))
                {
                    if (tco.UseTaskGroups)
                    {
                        int nCore = task.Core;
                        ITaskGroup taskGroup = tco.GetTaskGroup(task.TaskGroup);
                        if (taskGroup != null)
                        {
                            nCore = taskGroup.Core;
                        }
                        sbInitializedValues.AppendFormat(", {0} nCoreConfigured := {1}",GetPositionPragma(PositionInfo.Version),nCore);
                        sbInitializedValues.AppendFormat(", {0} nCoreCurrent := INT#-1", GetPositionPragma(PositionInfo.Version));

                        int nTaskGroupIndex = 0;
                        ITaskGroup[] taskGroups = tco.GetTaskGroups();
                        for (int iGroup = 0; iGroup < taskGroups.Length; iGroup++)
                        {
                            if (taskGroups[iGroup].Groupname == task.TaskGroup)
                            {
                                nTaskGroupIndex = iGroup;
                                break;
                            }
                        }
                        sbInitializedValues.AppendFormat(", {0} pTaskGroup := ADR(__Implicit_TaskGroupArray[{1}])",GetPositionPragma(PositionInfo.TaskGroup), nTaskGroupIndex);
                    }
                    else if (tco.SupportNewParentSyncTaskType)
                    {
                        // The version 5 struct has a pTaskGroup field even without task groups, so
                        // the field is set to 0 explicitly.
                        sbInitializedValues.AppendFormat(", {0} pTaskGroup := 0", GetPositionPragma(PositionInfo.TaskGroup));
                    }
                }
                else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 11, 0))
                {
                    if (tco.MultiCore)
                    {
                        sbInitializedValues.AppendFormat(", {0} nCoreConfigured := {1}", GetPositionPragma(PositionInfo.Version), task.Core);
                        sbInitializedValues.AppendFormat(", {0} nCoreCurrent := INT#-1", GetPositionPragma(PositionInfo.Version));
                    }
                }
                else if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 9, 0) && bByteSupport)
                {
                    // On 3.5.9 compilers with byte support the core fields are initialized without
                    // a change of dwVersion.
                    sbInitializedValues.AppendFormat(", {0} nCoreConfigured := {1}", GetPositionPragma(PositionInfo.Version), task.Core);
                    sbInitializedValues.AppendFormat(", {0} nCoreCurrent := INT#-1", GetPositionPragma(PositionInfo.Version));
                }
                // Every task gets pszParentTaskName in version 5: parent-sync tasks point at their
                // parent's name in the string table, all other tasks get 0.
                if(tco.SupportNewParentSyncTaskType)
                {
                    if(task.KindOf == KindOfTask.ParentSync)
                    {
                        alStringTable.Add("'" + task.ParentSynchronTask + "'");
                        sbInitializedValues.AppendFormat(", {0} pszParentTaskName := ADR({1}[{2}])",
                            GetPositionPragma(PositionInfo.ExternalEvent), STRING_TABLE_NAME, alStringTable.Count - 1);
                    }
                    else
                    {
                        sbInitializedValues.AppendFormat(", {0} pszParentTaskName := 0", GetPositionPragma(PositionInfo.ExternalEvent));
                    }
                }
				#endregion

				// The member name comes from the task language-model service. It is recorded in
				// alVariableNames so that CreateTaskConfigVariables can fill ptasks with ADR of
				// each variable in the same order.
				string stTaskFieldName = APEnvironment.LMServiceProvider.TaskLMService.GetTaskMemberName(task.Name);

				// Emits one declaration per task, such as "<member>: _Implicit_Task_Info := ({p
				// ..} bProfilingTask := FALSE, ...);".
				sb.AppendFormat("{0}: _Implicit_Task_Info := \r\n({1});\r\n",  stTaskFieldName, sbInitializedValues);

				alVariableNames.Add(stTaskFieldName);				
			}
			return sb.ToString();
		}

        public string CreateTaskGroupArray(TaskConfigObject tco, ArrayList alStringTable)
        {
            // Returns null when task groups are off, and CreateTaskConfigVariables then skips the
            // array. Otherwise the per-group core-bit arrays are declared first and the group
            // array after them.
            if (!tco.UseTaskGroups)
            {
                return null;
            }
            StringBuilder sbArrayMembers = new StringBuilder();
            sbArrayMembers.Append(GetMessageGuidPragma(tco.MetaObject.ObjectGuid));
            StringBuilder sbInitialize = new StringBuilder();
            ITaskGroup[] taskGroups = tco.GetTaskGroups();
            for (int iGroup = 0; iGroup < taskGroups.Length; iGroup++)
            {
                ITaskGroup taskGroup = taskGroups[iGroup];
                sbInitialize.Append("(");
                sbInitialize.AppendFormat("{0} dwVersion := 0", GetPositionPragma(PositionInfo.TaskGroup));

                // Group names enter the string table before any task strings, because
                // CreateTaskConfigVariables calls this method before CreateTaskVariables.
                alStringTable.Add("'" + taskGroup.Groupname + "'");
                sbInitialize.AppendFormat(", {0} pszGroupName := ADR({1}[{2}])"
                    , GetPositionPragma(PositionInfo.TaskGroup), STRING_TABLE_NAME, alStringTable.Count - 1);

                uint dwTaskGroupOptions = 0;
                // AnyCore maps to 0, UseParentCore to 1, and UseTaskCore to 2; a specific core
                // number (the default case) also maps to 2.
                switch (taskGroup.Core)
                {
                    case (int)TaskGroupType.AnyCore:
                        {
                            dwTaskGroupOptions = 0;
                            break;
                        }
                    case (int)TaskGroupType.UseTaskCore:
                        {
                            dwTaskGroupOptions = 2;
                            break;
                        }
                    case (int)TaskGroupType.UseParentCore:
                        {
                            dwTaskGroupOptions = 1;
                            break;
                        }
                    default:
                        {
                            dwTaskGroupOptions = 2;
                            break;
                        }
                }
                sbInitialize.AppendFormat(", {0} dwTaskGroupOptions := {1}", GetPositionPragma(PositionInfo.TaskGroup), (uint)dwTaskGroupOptions);
                sbInitialize.AppendFormat(", {0} diMaxCores := {1}", GetPositionPragma(PositionInfo.TaskGroup), tco.MaxCores);
                string stArrayCoreBitsIdentifier = AddCoreBitsArray(sbArrayMembers, tco, taskGroup, iGroup);
                sbInitialize.AppendFormat(", {0} parrdwCoreBits := ADR({1})", GetPositionPragma(PositionInfo.TaskGroup), stArrayCoreBitsIdentifier);
                sbInitialize.Append(")");
                // A separator is added after every element except the last, so the array
                // initializer has no trailing comma.
                if (iGroup < taskGroups.Length - 1)
                {
                    sbInitialize.Append(", ");
                }
            }

            // The array bounds are 0..groups-1, in GetTaskGroups order, which is the same order
            // CreateTaskVariables uses when it resolves pTaskGroup indexes.
            sbArrayMembers.AppendFormat(@"
__Implicit_TaskGroupArray: ARRAY[0..{0}] OF _Implicit_TaskGroup_Info := [{1}];
", taskGroups.Length - 1, sbInitialize);
            return sbArrayMembers.ToString();
        }

        private string AddCoreBitsArray(StringBuilder stb, TaskConfigObject tco, ITaskGroup taskGroup, int iGroupIndex)
        {
            // The array has CoreBitsArrayBound + 1 DWORDs. For the three special group types, a
            // bit is set for every non-negative core the target lists; for a specific core number,
            // only that core's bit is set.
            int nMax = tco.CoreBitsArrayBound + 1;
            uint[] arrdwCoreBits = new uint[nMax];
            IList<int> cores = (tco.GetITargetTaskInfo() as ITargetTaskInfo10).MultiCoreCores;
            switch (taskGroup.Core)
            {
                case (int)TaskGroupType.AnyCore:
                case (int)TaskGroupType.UseTaskCore:
                case (int)TaskGroupType.UseParentCore:
                    {
                        foreach (int core in cores)
                        {
                            if (core >= 0)
                            {
                                // Core n is bit n % 32 of element n / 32; for example, core 37
                                // sets bit 5 of element 1.
                                int nArrayIndex = core / 32;
                                int nBitIndex = core - nArrayIndex * 32;
                                BitHelper.SetBit(ref arrdwCoreBits[nArrayIndex], nBitIndex, true);
                            }
                        }
                        break;
                    }
                default:
                    {
                        int nArrayIndex = taskGroup.Core / 32;
                        int nBitIndex = taskGroup.Core - nArrayIndex * 32;
                        BitHelper.SetBit(ref arrdwCoreBits[nArrayIndex], nBitIndex, true);
                        break;
                    }
            }
            string stArrayMembers = string.Empty;
            // Elements are written as decimal values separated by commas; with only cores 0 and 1
            // set in a two-element array, the text is "3, 0".
            for (int iArray = 0; iArray < nMax; iArray++)
            {
                stArrayMembers += arrdwCoreBits[iArray].ToString();
                if (iArray < nMax - 1)
                {
                    stArrayMembers += ", ";
                }
            }

            // The identifier carries the group index, so each group gets its own array. The
            // declaration is appended to stb, and the name is returned for the parrdwCoreBits
            // initializer.
            string stArrayCoreBitsIdentifier = "__Implicit_TaskCoreBitsArray_" + iGroupIndex.ToString();
            stb.AppendFormat(@"{0}: ARRAY[0..{1}] OF DWORD := [{2}];
", stArrayCoreBitsIdentifier, arrdwCoreBits.Length - 1, stArrayMembers);
            return stArrayCoreBitsIdentifier;
        }

		/// <summary>
		/// sets the global string table variable and the global task configuration info-struct variable
		/// </summary>
		/// <returns></returns>
		public string CreateTaskConfigVariables(TaskConfigObject tco, bool bProfilingSupported, bool bSimpleTaskConfig, 
			bool bByteSupport, bool bSimulationMode)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(GetMessageGuidPragma(tco.MetaObject.ObjectGuid));

			sb.Append("{implicit on}\r\n");

			// The string table and the variable-name list are collected first and written out
			// afterwards, because the table's size is known only after the group and task builders
			// have added their entries.
			ArrayList alVariableNames = new ArrayList();
			ArrayList alStringTable = new ArrayList();
			
			// Entry 0 is written without quotes, so it appears in the table as an expression
			// rather than a literal; pszApplicationName points at this element.
			alStringTable.Add("__ApplicationName.__ApplicationName");

			int nNumOfJitterDistributions=0;

			string stTaskGroupArray = null;
            if (tco.UseTaskGroups)
            {
                stTaskGroupArray = CreateTaskGroupArray(tco, alStringTable);
            }

			string stTasks = CreateTaskVariables(tco, alVariableNames, alStringTable, out nNumOfJitterDistributions, 
				bProfilingSupported, bSimpleTaskConfig, bSimulationMode, bByteSupport);

			sb.Append("{attribute 'hide'}\r\n");

			if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 5, 0))
			{
				sb.Append(string.Format("{{attribute '{0}'}}\r\n", CompileAttributes.ATTRIBUTE_NO_PRECOMPILE_CHECKS));
			}

			sb.Append("VAR_GLOBAL\r\n\t");

			// Each table element holds up to 50 characters; STRING or WSTRING follows
			// bByteSupport, to match the chosen task-info layout.
			if (bByteSupport)
			{
				sb.AppendFormat("{0}: ARRAY[0..{1}] OF STRING(50) := [", STRING_TABLE_NAME, alStringTable.Count - 1);
			}
			else
			{
				sb.AppendFormat("{0}: ARRAY[0..{1}] OF WSTRING(50) := [", STRING_TABLE_NAME, alStringTable.Count - 1);
			}
			
			for (int i = 0; i < alStringTable.Count; ++i)
			{
				string stValue = (string)alStringTable[i];
				// For WSTRING the single-quote delimiters are replaced with double quotes, the IEC
				// WSTRING literal form, so 'Task1' becomes "Task1".
				if (bByteSupport == false)
                {
					stValue = stValue.Replace('\'', '"');
                }

				if (i == alStringTable.Count-1)
				{
					sb.AppendFormat("{0}", stValue);
				}
				else
				{
					sb.AppendFormat("{0},", stValue);
				}
			}
			sb.Append("];");


			// ARRAY[0..n] has n+1 elements, so the jitter array has one element even when no task
			// has a known interval.
			sb.AppendFormat("{0}: ARRAY[0..{1}] OF {2};",
				JITTER_DISTRIBUTIONS_ARRAY, nNumOfJitterDistributions, JITTER_DISTRIBUTION_STRUCT_NAME);
			if (!String.IsNullOrEmpty(stTaskGroupArray))
			{
				sb.Append(stTaskGroupArray);
			}
			sb.Append(stTasks);
			// The array bounds come from the task count. Each task variable contributes ADR(...)
			// in the order CreateTaskVariables used, and only the last one closes the initializer
			// with "];".
			sb.AppendFormat("ptasks : ARRAY[0..{0}] OF POINTER TO _Implicit_Task_Info := [",
				tco.TasksNotExcludedFromBuild.Length - 1);
			for (int i = 0; i < alVariableNames.Count; i++)
			{
				string stVarname = (string)alVariableNames[i];

				if (i == alVariableNames.Count - 1)
				{
					sb.AppendFormat("ADR({0})];", stVarname);
				}
				else
				{
					sb.AppendFormat("ADR({0}),", stVarname);
				}
			}

			// Get_Setup_Call_Body passes this record to the setup function: the task count,
			// element 0 of the string table as the application name, and the first element of
			// ptasks.
			sb.Append("ig_task_config_info: _Implicit_Task_Config_Info := (");
			sb.AppendFormat("wVersion := 0, nNumOfTasks := {0}, pszApplicationName := ADR({1}[0]), ptasks := ADR(ptasks[0]));",
				tco.TasksNotExcludedFromBuild.Length, STRING_TABLE_NAME);

			// generate parent sync dummy variable for location in code generation
            foreach(ITaskObject task in tco.TasksNotExcludedFromBuild)
            {
                sb.AppendLine();
                // Only parent-sync tasks get a dummy variable named after the task, holding the
                // parent task's name.
                if(task.KindOf == KindOfTask.ParentSync)
                {
                    // From 3.5.12 the string length equals the parent name's length; earlier
                    // compilers use a fixed STRING(10).
                    if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 12, 0))
                    {
                        // One dummy string is declared for each parent-sync task. From 3.5.12 on,
                        // its length is the length of the parent name it holds.
                        string stParentTask = (task as ITaskObject4).ParentSynchronTask;
                        sb.AppendFormat("__dummy__{0}: STRING({1}) := '{2}';", task.Name, stParentTask.Length, stParentTask);
                    }
                    else
                    {
                        sb.AppendFormat("__dummy__{0}: STRING(10) := '{1}';", task.Name, (task as ITaskObject4).ParentSynchronTask);
                    }
                    sb.AppendLine();
                }
            }

			sb.Append("END_VAR");
			return sb.ToString();
		}

		#endregion

		public static string Get_Setup_Call_Body()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("{implicit on}");
			// The setup call goes through the generated struct name from the service, so it
			// reaches the ig_task_config_info variable declared in CreateTaskConfigVariables.
			sb.Append("__sys__setup__tasks(" + APEnvironment.LMServiceProvider.TaskLMService.GeneratedTaskConfigStruct + ".ig_task_config_info);");

			sb.Append("{implicit off}");
			return sb.ToString();
		}


		public static string GetMessageGuidPragma(ITaskObject task)
		{
			return "{messageguid '" + task.MetaObject.ObjectGuid.ToString() + "'}\r\n";
		}

		public static string GetMessageGuidPragma(Guid guid)
		{
			return "{messageguid '" + guid.ToString() + "'}\r\n";
		}


		internal static string GetErrorLine(Guid guidMessage, ITaskObject task, PositionInfo posinfo, string stMessage)
		{
			string stName = task.MetaObject.Name;
			// A hidden task that provides a localized display name is reported under that name
			// instead of its object name.
			if (task is IHiddenObject)
			{
				//for hidden objects the name should be replaced by the localized name, but the localized name is not localized itself 
				//so retrieve it from resource file
				if (task is IHasLocalizedDisplayName)
				{
					stName = (task as IHasLocalizedDisplayName).LocalizedDisplayName;
				}
			}
			return GetErrorLine(guidMessage, stName, posinfo, stMessage);
		}

		internal static string GetErrorLine(Guid guidMessage, string stObjectName, PositionInfo posinfo, string stMessage)
		{
			return GetMessageGuidPragma(guidMessage) + GetPositionPragma(posinfo) + GetErrorPragma(stObjectName + ": " + stMessage) + ";";
		}

		public static string GetErrorLine(Guid guidMessage, string stObjectName, long lPosition, string stMessage)
		{
			return GetMessageGuidPragma(guidMessage) + GetPositionPragma(lPosition) + GetErrorPragma(stObjectName + ": " + stMessage) + ";";
		}

		#region staticStuff

		/// <summary>
		/// Shared scratch token, written by IsIdentifier, the Scan methods and
		/// EvaluateTaskInterval; each of them overwrites it before reading it.
		/// </summary>
		private static IToken s_token;

		/// <summary>
		/// checks if the whole string is an identifier
		/// </summary>
		/// <param name="st"></param>
		/// <returns></returns>
		public static bool IsIdentifier(string st)
		{
			IScanner scanner = CreateScanner();
			scanner.Initialize(st);
		
			// The first token decides the result. If it is not an identifier the result is false,
			// so leading whitespace fails, since whitespace comes back as tokens.
			while (scanner.GetNext(out s_token) != TokenType.EOF)
			{
				if (s_token.Type == TokenType.Identifier)
				{
					scanner.GetNext(out s_token);						
					if (s_token.Type == TokenType.EOF)
						return true;
					// After an identifier, an operator token sends the loop on to the next token.
					// "a+b" returns true if + scans as an operator, while "a+" returns false once
					// EOF ends the while loop.
					if (s_token.Type == TokenType.Operator)
					{
						continue; //important when using -= or += 
					}
					return false;					
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// checks if the whole string is an DINT literal and converts 
		/// the value to a DINT, if it is possible. 
		/// If the value is too big or too small, false is returned
		/// </summary>
		/// <param name="st">the string</param>
		/// <param name="n">the value</param>
		/// <returns></returns>
		public static bool ScanDINT(string st, out int n)
		{
			n = 0;
			// The "DINT#" prefix makes the scanner read the text as a typed literal, so "42"
			// becomes "DINT#42" and "-5" gives u = 5 with bNegated set.
			st = st.Insert(0, "DINT#");
			IScanner scanner = CreateScanner();
			scanner.Initialize(st);
			
			if (scanner.GetNext(out s_token) == TokenType.IntegerLiteral)
			{
				bool bNegated; bool bError;
				Operator op;
				ulong u;

				scanner.GetInteger(s_token, out u, out bNegated, out op, out bError);
				if (bError)
					return false;
				
				long i = (long)u;
				
				if (bNegated)
					i *= -1;
				// The range is checked in long before the cast: "2147483648" fails, and
				// "-2147483648" passes.
				if (i > Int32.MaxValue || i < Int32.MinValue)
					return false;
				
				if (scanner.GetNext(out s_token) != TokenType.EOF)
					return false;

				n = (int)i;
				return true;
			}
			return false;
		}

		public static bool ScanDWORD(string st, out uint ui)
		{
			ui = 0;
			IScanner scanner = CreateScanner();
			scanner.Initialize(st);
			
			if (scanner.GetNext(out s_token) == TokenType.IntegerLiteral)
			{
				bool bNegated; bool bError;
				Operator op;
				ulong u;

				scanner.GetInteger(s_token, out u, out bNegated, out op, out bError);
				// Negative literals are rejected, so "-1" fails instead of wrapping.
				if (bNegated || bError)
					return false;
                if (u > UInt32.MaxValue || u < UInt32.MinValue)
                    return false;

				// Trailing tokens make the scan fail, so "5 ms" is not a DWORD.
				if (scanner.GetNext(out s_token) != TokenType.EOF)
					return false;

				ui = (uint)u;
				return true;
			}
			return false;
		}

		public bool ScanDuration(string st, out uint uiDuration)
		{
			uiDuration = 0;
			IScanner scanner = CreateScanner();
			scanner.Initialize(st);
			
			// Only a single TIME literal counts. The value from GetDuration is treated in
			// milliseconds elsewhere in this class, so "T#20ms" gives 20.
			if (scanner.GetNext(out s_token) == TokenType.TimeLiteral)
			{
				bool bError = false;
				scanner.GetDuration(s_token, out uiDuration, out bError);
				if (bError)
					return false;
				
				if (scanner.GetNext(out s_token) != TokenType.EOF)
					return false;

				return true;
			}           
			return false;
		}

		public bool ScanDurationUs(string st, out uint uiDuration)
		{
			uiDuration = 0;
			if (ScanDuration(st, out uiDuration))
			{
				//in this case ms are assumed
				if ((ulong)uiDuration * 1000 >= UInt32.MaxValue)
					return false;
				// The check above rejects any product at or above UInt32.MaxValue; "T#5ms" gives
				// 5000 µs.
				uiDuration *= 1000;
				return true;
			}
			ulong ulDuration = 0;
			IScanner scanner = CreateScanner();
			scanner.Initialize(st);
			
			if (scanner.GetNext(out s_token) == TokenType.LTimeLiteral)
			{
				bool bError = false;
				scanner.GetLDuration(s_token, out ulDuration, out bError);
				if (bError)
					return false;
				
				if (scanner.GetNext(out s_token) != TokenType.EOF)
					return false;
				// The LTIME value is divided by 1000 to get microseconds. EvaluateTaskInterval
				// divides the same value by 100 to get 100-nanosecond ticks, so both treat it as
				// nanoseconds. Results at or above UInt32.MaxValue are rejected.
				ulDuration /= 1000;
				if (ulDuration >= UInt32.MaxValue)
					return false;
				uiDuration = (uint)ulDuration;
				return true;
			}
			return false;
		}		

		/// <summary>
		/// determine if the POUs of the passed task can be excluded from build
		/// </summary>
		/// <param name="to"></param>
		/// <returns></returns>
		public bool HasKnownInterval(ITaskObject to)
		{
			// Delegates to the shared helper, passing the stored configuration.
			return Common.HasKnownInterval(_tco, to);
		}
		#endregion

		#region ITaskChecker3 Members

		/// <summary>
		/// Create the TimeSpan for the current task interval property
		/// </summary>
		/// <param name="to">the TaskObject</param>
		/// <param name="tsInterval">TimeSpan of task interval</param>
		/// <returns>true if succeeded</returns>
		public bool EvaluateTaskInterval(ITaskObject to, out TimeSpan tsInterval, out string stError)
		{
			stError = "";
			tsInterval = TimeSpan.FromTicks(0);
			if (to == null)
			{
				stError = "The task object reference is null";
				return false;
			}
			// Trimming matters because whitespace comes back as tokens; without it, " T#10ms"
			// would start with a whitespace token and hit the default case. A null Interval would
			// throw here.
			string stInterval = to.Interval.Trim();
			IScanner scanner = CreateScanner();
			scanner.Initialize(stInterval);

			TokenType token = scanner.GetNext(out s_token);

			// The first token decides the unit. TIME literals are milliseconds, LTIME literals are
			// nanoseconds, integers use the task's IntervalUnit, and constant identifiers are
			// microseconds. Example: "250" with "µs" gives 2500 ticks, which is 250 µs.
			switch (token)
			{
				case TokenType.TimeLiteral:
					{
						uint uiInterval; 
						bool bOverflow = false;
						scanner.GetDuration(s_token, out uiInterval, out bOverflow);
						if (bOverflow)
						{
							stError = "Overflow in TIME literal";
							return false;
						}
						tsInterval = TimeSpan.FromMilliseconds(uiInterval);
					}
					break;
				case TokenType.LTimeLiteral:
					{
						ulong uiInterval; 
						bool bOverflow = false;
						scanner.GetLDuration(s_token, out uiInterval, out bOverflow);
						if (bOverflow)
						{
							stError = "Overflow in LTIME literal";
							return false;
						}
						// One tick is 100 ns, so 1,000,000 ns gives 10,000 ticks, which is 1 ms.
						tsInterval = TimeSpan.FromTicks((long)(uiInterval / 100UL));
					}
					break;
				case TokenType.IntegerLiteral: //default unit is micro seconds
					{
						bool bNegated; bool bError;
						Operator op;
						ulong ulInterval;

						scanner.GetInteger(s_token, out ulInterval, out bNegated, out op, out bError);
						if (bError)
						{
							stError = "Overflow in integer literal";
							return false;
						}
						if (bNegated)
						{
							stError = "Negative integer literal";
							return false;
						}
						if (!TimeSpanFromInteger(ulInterval, to.IntervalUnit, out tsInterval, out stError))
						{
							return false;
						}
					}
					break;
				case TokenType.Identifier:
					// IsIdentifier checks the whole trimmed string on a separate scanner; this
					// scanner has read only the first token, so the trailing check below still
					// sees the rest.
					if (IsIdentifier(stInterval))
					{
						ILiteralValue constValue;
						if (!DetermineConstantValue(to.MetaObject, stInterval, out constValue, out stError))
						{
							return false;
						}
						ulong ulInterval;
						if (!LiteralValueToUnsinged(constValue, out ulInterval))
						{
							stError = "Invalid literal, expected positive integer";
							return false;
						}
						// A constant's value is always read as microseconds, whatever IntervalUnit
						// the task has.
						if (!TimeSpanFromInteger(ulInterval, "µs", out tsInterval, out stError))
						{
							return false;
						}
					}
					else
					{
						stError = "Invalid expression";
						return false;
					}
					break;
				default:
					stError = string.Format("Unexpected token: {0}", s_token);
					return false;
			}
			// Every accepted branch ends here, so text such as "T#10ms x" fails even though its
			// first token is valid.
			if (scanner.GetNext(out s_token) != TokenType.EOF)
			{
				stError = "Unexpected trailing characters";
				return false;
			}
			return true;
		}

		private static bool DetermineConstantValue(IMetaObject mo, string stExpression, out ILiteralValue lv, out string stError)
		{
			Guid appGuid = GetAppGuid(mo);
			// The constant is evaluated in the context of the application that contains the
			// object, or with Guid.Empty when no application is found.
			IEvaluationContext context = PCU.CreateContext(appGuid, Guid.Empty);
			IConstantEvaluator evaluator = PCU.CreateConstantEvaluator(context);
			try
			{
				lv = evaluator.Evaluate(stExpression);
				stError = "";
				return true;
			}
			catch (LanguageModelUtilitiesException exc)
			{
				lv = null;
				stError = exc.Message;
				return false;
			}
		}

		private static bool LiteralValueToUnsinged(ILiteralValue lv, out ulong ul)
		{
			// Signed literals count only when they are non-negative; unsigned literals are taken
			// as they are, and any other kind of literal returns false.
			switch (lv.KindOf)
			{
				case KindOfLiteral.Signed:
					long l = lv.SignedLong;
					if (l >= 0)
					{
						ul = (ulong)l;
						return true;
					}
					ul = 0;
					return false;
				case KindOfLiteral.Unsigned:
					ul = lv.UnsignedLong;
					return true;
			}
			ul = 0;
			return false;
		}

		private static bool TimeSpanFromInteger(ulong ulInterval, string stIntervalUnit, out TimeSpan tsInterval, out string stError)
		{
			try
			{
				if (stIntervalUnit == "µs") 
				{
					// One microsecond is 10 ticks, so 1500 µs gives 15000 ticks. The checked
					// expression raises OverflowException for values that do not fit in a long,
					// and the catch below turns that into an error.
					tsInterval = TimeSpan.FromTicks(checked((long)ulInterval * 10));
					stError = "";
					return true;
				}
				if (stIntervalUnit == "ms")
				{
					// TimeSpan.FromMilliseconds throws OverflowException when the value exceeds
					// the TimeSpan range, which the same catch handles.
					tsInterval = TimeSpan.FromMilliseconds(ulInterval);
					stError = "";
					return true;
				}
				tsInterval = TimeSpan.FromTicks(0);
				stError = string.Format("Invalid IntervalUnit: {0}, expected ms or µs", stIntervalUnit);
				return false;
			}
			catch (System.OverflowException)
			{
				tsInterval = TimeSpan.FromTicks(0);
				stError = "Interval too large (cannot be represented as a TimeSpan)";				
				return false;
			}
		}

		private static Guid GetAppGuid(IMetaObject mo)
		{
			// Returns Guid.Empty when the object belongs to no application.
			IApplicationObject ao = Common.FindApplicationObject(mo.ObjectGuid);
			if (ao == null)
			{
				return Guid.Empty;
			}
			else
			{
				return ao.MetaObject.ObjectGuid;
			}
		}

		#endregion

		#region PCU property

		private static IPreCompileUtilities5 PCU
		{
			// A direct cast, so a pre-compile utility object that does not implement
			// IPreCompileUtilities5 throws InvalidCastException.
			get { return (IPreCompileUtilities5)APEnvironment.LanguageModelUtilities.PreCompileUtils; }
		}

		#endregion
    }
}
