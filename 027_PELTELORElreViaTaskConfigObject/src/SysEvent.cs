using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>
	/// A system event of the device with the function that handles it; Position is its row in the
	/// task configuration's list and goes into the generated code as message position.
	/// </summary>
	[TypeGuid("{57204CC8-4E5B-463B-BD7B-A3BB07C78BC2}")]
	[StorageVersion("3.5.1.0")]
	public class SysEvent : GenericObject2, ISysEvent
	{
		[DefaultSerialization("Active")] [StorageVersion("3.5.1.0")] private bool _bActive;
		[DefaultSerialization("Position")] [StorageVersion("3.5.1.0")] private short _nPosition;
		/// <summary>
		/// The string fields start empty, so a new event returns no null from these properties
		/// until a caller sets one.
		/// </summary>
		[DefaultSerialization("Eventname")] [StorageVersion("3.5.1.0")] private string _stEventname = string.Empty;
		[DefaultSerialization("Description")] [StorageVersion("3.5.1.0")] private string _stDescription = string.Empty;
		[DefaultSerialization("ComponentId")] [StorageVersion("3.5.1.0")] private string _stComponentId = string.Empty;
		[DefaultSerialization("EventId")] [StorageVersion("3.5.1.0")] private string _stEventId = string.Empty;
		[DefaultSerialization("ParameterId")] [StorageVersion("3.5.1.0")] private string _stParameterId = string.Empty;
		[DefaultSerialization("ParameterVersion")] [StorageVersion("3.5.1.0")] private string _stParameterVersion = string.Empty;
		[DefaultSerialization("ParameterStruct")] [StorageVersion("3.5.1.0")] private string _stParameterStruct = string.Empty;
		[DefaultSerialization("Library")] [StorageVersion("3.5.1.0")] private string _stLibrary = string.Empty;
		[DefaultSerialization("FunctionToCall")] [StorageVersion("3.5.1.0")] private string _stFunctionToCallName = string.Empty;

		public bool Active { get { return _bActive; } set { _bActive = value; } }
		public short Position { get { return _nPosition; } set { _nPosition = value; } }
		public string Eventname { get { return _stEventname; } set { _stEventname = value; } }
		public string Description { get { return _stDescription; } set { _stDescription = value; } }
		public string ComponentId { get { return _stComponentId; } set { _stComponentId = value; } }
		public string EventId { get { return _stEventId; } set { _stEventId = value; } }
		public string ParameterId { get { return _stParameterId; } set { _stParameterId = value; } }
		public string ParameterVersion { get { return _stParameterVersion; } set { _stParameterVersion = value; } }
		public string ParameterStruct { get { return _stParameterStruct; } set { _stParameterStruct = value; } }
		public string Library { get { return _stLibrary; } set { _stLibrary = value; } }
		public string FunctionToCallName { get { return _stFunctionToCallName; } set { _stFunctionToCallName = value; } }

		/// <summary>The same event of the device: equal component, event and parameter ids.</summary>
		public bool IsEqualEvent(ISysEvent other)
		{
			// A null argument yields false. The four ids are compared with ordinal, case-sensitive
			// string equality, and library and function name are ignored as well.
			return other != null && other.ComponentId == ComponentId && other.EventId == EventId
				&& other.ParameterId == ParameterId && other.ParameterVersion == ParameterVersion;
		}

		/// <summary>
		/// These names depend only on Position: an event at position 3 uses __hEvent_3,
		/// __pICallback_3, __Result_3 and __CallCounter_3, so two events at the same position would
		/// share variables.
		/// </summary>
		public string GetEventHandleVariable() { return "__hEvent_" + Position; }
		public string GetEventInterfaceVariable() { return "__pICallback_" + Position; }
		public string GetEventResultVariable() { return "__Result_" + Position; }
		public string GetCallCounterVariable() { return "__CallCounter_" + Position; }

		/// <summary>The message position of the event in its list, as {p n} pragma.</summary>
		public static string GetSysEventPositionPragma(short nPosition)
		{
			// The position goes into bits 16 and up of the long and is combined with the event
			// position kind by bitwise or. For example, position 2 adds 2 << 16 = 131072.
			return LanguageModelContents.GetPositionPragma((long)PositionInfo.POS_TASKCFG_EVENT | ((long)nPosition << 16));
		}

		public static string GetSysEventParamPointerName(ISysEvent sysEvent, short nPosition)
		{
			// The name depends only on nPosition; position 5 gives __pParam_5.
			return "__pParam_" + nPosition;
		}
	}
}
