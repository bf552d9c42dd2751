using System.Collections.Generic;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.TargetSettings;

using PELTELOR.ElreVia.Utilities;

using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.Core.Components;


using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Compiler;
using PELTELOR.ElreVia.TaskConfig;
namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>
	/// These string constants are the identifiers used inside the generated code. The reset body
	/// calls FB_EXIT and FB_INIT by these names, and the GVL names the function block type by
	/// SYSEVENTHANDLER_FUNKTIONBLOCK_NAME, so renaming one changes all generated references at
	/// once.
	/// </summary>
	public static class SysEventHelper
	{
		// Systemevent Handler FB 
		public const string SYSEVENTHANDLER_FUNKTIONBLOCK_NAME = "__SystemEventHandlerFB";
		public const string SYSEVENTHANDLER_FBINIT_NAME = "FB_INIT";
		public const string SYSEVENTHANDLER_FBEXIT_NAME = "FB_EXIT";
		public const string SYSEVENTHANDLER_EVENTCALLBACK_NAME = "EventCallback";
		public const string SYSEVENTHANDLER_RESETPROPERTYGET_NAME = "__getReset";
		public const string SYSEVENTS_GVL_NAME = "__SystemEventGVL";
		public const string SYSEVENTS_HANDLERINSTANCE_NAME = "__SystemEventHandlerInst";

		// Systemevent EventMgr
		public const string CMPEVENTMGR_NAMESPACE = "CmpEventMgr";

		// Errormeldungen
		public const string ERROR_OK = "0";
	

		/// <summary>
		/// Builds the function block header and its VAR block. The block holds the __bReset flag, a
		/// Reset variable tagged as a monitored property getter, and four variables per active
		/// event: handle, interface, result and call counter. When bError is true, the "Implements
		/// ICmpEventCallback" clause is left out and the header line ends right after the block
		/// name.
		/// </summary>
		public static string CreateSystemEventHandlerInterface( TaskConfigObject tco, bool bError )
		{
			List<ISysEvent> lstSysEvents = tco.SystemEventList;

			string newText = "\r\n";
			newText += AttrHide;
			newText += ImplicitOn;
			newText += AttrLinkAlways;
			newText += SignatureFlagTopLevel;
			newText += LanguageModelContents.GetMessageGuidPragma(tco.MetaObject.ObjectGuid);

			string stCallback = " Implements ICmpEventCallback\r\n";
			if( bError)
			{
				stCallback = "\r\n";
			}

			newText += "FUNCTION_BLOCK " + SYSEVENTHANDLER_FUNKTIONBLOCK_NAME + stCallback;
			newText += "VAR\r\n";
			// __bReset is the flag the Reset getter body tests. Setting it causes the next read of
			// Reset to close and reopen all events.
			newText += "\t__bReset: BOOL;\r\n";
			newText += "\t" + AttrMonitoringByCall;
			newText += "\t" + AttrProperty;
			newText += "\t" + AttrGet;
			newText += "\tReset: BOOL;\r\n";

			for( int i = 0; i < lstSysEvents.Count; i++ )
			{
				ISysEvent systemEvent = lstSysEvents[i];
				if(systemEvent.Active)
				{
					newText += SysEvent.GetSysEventPositionPragma(systemEvent.Position);
					if( APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq( 3, 5, 9, 0 ) )
					{
						newText += "\t" + systemEvent.GetEventHandleVariable() + ": __XWORD;\r\n";
						newText += "\t" + systemEvent.GetEventInterfaceVariable() + ": __XWORD;\r\n";
					}
					else
					{
						newText += "\t" + systemEvent.GetEventHandleVariable() + ": UDINT;\r\n";
						newText += "\t" + systemEvent.GetEventInterfaceVariable() + ": UDINT;\r\n";
					}
					newText += "\t" + systemEvent.GetEventResultVariable() + ": DWORD;\r\n";
					newText += "\t" + systemEvent.GetCallCounterVariable() + ": DWORD;\r\n";
				}
			}

			newText += "END_VAR\r\n";

			return newText;
		}

		/// <summary>
		/// Declares FB_INIT with two BOOL inputs in the order bInitRetains, bInCopyCode. The reset
		/// body calls this-&gt;FB_INIT(FALSE, FALSE) positionally, so the order of these inputs
		/// must not change.
		/// </summary>
		public static string CreateSystemEventFBInitInterface( TaskConfigObject tco )
		{
			string newText = "\r\n";
			newText += AttrHide;
			newText += ImplicitOn;
			newText += SignatureFlagTopLevel;
			newText += LanguageModelContents.GetMessageGuidPragma(tco.MetaObject.ObjectGuid);
			newText += "METHOD " + SYSEVENTHANDLER_FBINIT_NAME + ": BOOL\r\n";
			newText += "VAR_INPUT\r\n";
			newText += "\tbInitRetains: BOOL;\r\n";
			newText += "\tbInCopyCode: BOOL;\r\n";
			newText += "END_VAR\r\n";

			return newText;
		}

		/// <summary>
		/// For each active event, this emits a call whose return value goes to the handle and whose
		/// status goes to the result variable. Only when that result is 0 does it register this^ as
		/// the callback and store the returned interface. For an event with handle H, result R and
		/// interface I, the output reads: "H := CmpEventMgr.EventOpen(&lt;eventId&gt;,
		/// &lt;componentId&gt;, R);", then "IF R = 0 THEN", then "I :=
		/// CmpEventMgr.EventRegisterCallback(H, this^, R);", then "END_IF".
		/// </summary>
		public static string CreateSystemEventFBInitBody( TaskConfigObject tco )
		{
			List<ISysEvent> lstSysEvents = tco.SystemEventList;
			string newText = "\r\n";
			newText += AttrHide;
			newText += ImplicitOn;
			newText += SignatureFlagTopLevel;
			newText += LanguageModelContents.GetMessageGuidPragma(tco.MetaObject.ObjectGuid);
			for( int i = 0; i < lstSysEvents.Count; i++ )
			{
				ISysEvent systemEvent = lstSysEvents[i];
				if(systemEvent.Active)
				{
					newText += SysEvent.GetSysEventPositionPragma(systemEvent.Position);
					string sysEventResult = systemEvent.GetEventResultVariable();
					string sysEventHandle = systemEvent.GetEventHandleVariable();
					string sysEventInterface = systemEvent.GetEventInterfaceVariable();
					newText += sysEventHandle + " := " + SysEventOpenCall(systemEvent, sysEventResult);
					newText += "IF " + sysEventResult + " = 0 THEN\r\n";
					newText += "\t" + sysEventInterface + " := " + SysEventRegisterCallbackCall(sysEventHandle, "this^", sysEventResult);
					newText += "END_IF\r\n";
				}
			}

			return newText;
		}

		/// <summary>
		/// Declares FB_EXIT with the single BOOL input bInCopyCode. It matches the one-argument
		/// call this^.FB_EXIT(FALSE) in the reset body.
		/// </summary>
		public static string CreateSystemEventFBExitInterface( TaskConfigObject tco )
		{
			string newText = "\r\n";
			newText += AttrHide;
			newText += ImplicitOn;
			newText += SignatureFlagTopLevel;
			newText += LanguageModelContents.GetMessageGuidPragma(tco.MetaObject.ObjectGuid);
			newText += "METHOD " + SYSEVENTHANDLER_FBEXIT_NAME + ": BOOL\r\n";
			newText += "VAR_INPUT\r\n";
			newText += "\tbInCopyCode: BOOL;\r\n";
			newText += "END_VAR\r\n";

			return newText;
		}

		/// <summary>
		/// For each active event, this unregisters the callback before closing the handle, because
		/// the unregister call still needs both the open handle and the interface. It then sets
		/// handle, interface, result and counter to 0. FB_INIT never touches the call counter, so
		/// this zeroing is what restarts the count after a reset.
		/// </summary>
		public static string CreateSystemEventFBExitBody( TaskConfigObject tco )
		{
			List<ISysEvent> lstSysEvents = tco.SystemEventList;
			string newText = "\r\n";
			newText += AttrHide;
			newText += ImplicitOn;
			newText += SignatureFlagTopLevel;
			newText += LanguageModelContents.GetMessageGuidPragma(tco.MetaObject.ObjectGuid);
			for( int i = 0; i < lstSysEvents.Count; i++ )
			{
				ISysEvent systemEvent = lstSysEvents[i];
				if(systemEvent.Active)
				{
					newText += SysEvent.GetSysEventPositionPragma(systemEvent.Position);
					string sysEventResult = systemEvent.GetEventResultVariable();
					string sysEventHandle = systemEvent.GetEventHandleVariable();
					string sysEventInterface = systemEvent.GetEventInterfaceVariable();
					string sysEventCallCounter = systemEvent.GetCallCounterVariable();
					newText += SysEventUnregisterCallbackCall(sysEventHandle, sysEventInterface);
					newText += SysEventClose2Call(sysEventHandle);
					newText += sysEventHandle + " := 0;\r\n";
					newText += sysEventInterface + " := 0;\r\n";
					newText += sysEventResult + " := 0;\r\n";
					newText += sysEventCallCounter + " := 0;\r\n";
				}
			}

			return newText;
		}

		/// <summary>
		/// Declares EventCallback with one EventParam pointer input. It also declares one local
		/// pointer per active event, typed to that event's ParameterStruct. The body assigns the
		/// incoming parameter pointer to the local whose name comes from
		/// GetSysEventParamPointerName, so both must be built from the same event and position.
		/// </summary>
		public static string CreateSystemEventEventCallbackInterface( TaskConfigObject tco )
		{
			List<ISysEvent> lstSysEvents = tco.SystemEventList;
			string newText = "\r\n";
			newText += AttrHide;
			newText += ImplicitOn;
			newText += SignatureFlagTopLevel;
			newText += LanguageModelContents.GetMessageGuidPragma(tco.MetaObject.ObjectGuid);
			newText += "METHOD " + SYSEVENTHANDLER_EVENTCALLBACK_NAME + ": UDINT\r\n";
			newText += "VAR_INPUT\r\n";
			newText += "\tpEventParam: POINTER to EventParam;\r\n";
			newText += "END_VAR\r\n";
			newText += "VAR\r\n";
			for( int i = 0; i < lstSysEvents.Count; i++ )
			{
				ISysEvent systemEvent = lstSysEvents[i];
				if(systemEvent.Active)
				{
					newText += "\t" + SysEvent.GetSysEventPositionPragma(systemEvent.Position);
					newText += "\t" + SysEvent.GetSysEventParamPointerName(systemEvent, systemEvent.Position) + ": POINTER TO " + systemEvent.ParameterStruct + ";\r\n";
				}
			}
			newText += "END_VAR\r\n";

			return newText;
		}

		/// <summary>
		/// Groups the active events first by ComponentId, then by EventId, and emits nested IF
		/// blocks that match pEventParam's provider component and event id. Within an event, each
		/// entry checks the parameter id and version and then sets its typed pointer. It calls
		/// FunctionToCallName with the dereferenced struct, increments the call counter and
		/// returns. Each group also ends with RETURN, so at most one handler runs per callback. If
		/// two active events share component, event and parameter checks, only the first one
		/// emitted is ever called.
		/// </summary>
		public static string CreateSystemEventEventCallbackBody( TaskConfigObject tco )
		{
			List<ISysEvent> lstSysEvents = tco.SystemEventList;
			string newText = "\r\n";
			newText += AttrHide;
			newText += ImplicitOn;
			newText += SignatureFlagTopLevel;
			newText += LanguageModelContents.GetMessageGuidPragma(tco.MetaObject.ObjectGuid);
			// Duplicate component or event ids are merged into one branch here rather than
			// emitting repeated IF blocks. Events with equal ids stay in list order inside their
			// bucket.
			Dictionary<string, Dictionary<string, List<ISysEvent>>> hashByComponentAndEvent = new Dictionary<string, Dictionary<string, List<ISysEvent>>>();
			foreach( ISysEvent systemEvent in lstSysEvents )
			{
				if(systemEvent.Active)
				{
					if( !hashByComponentAndEvent.ContainsKey( systemEvent.ComponentId ) )
					{
						hashByComponentAndEvent.Add( systemEvent.ComponentId, new Dictionary<string, List<ISysEvent>>() );
					}
					Dictionary<string, List<ISysEvent>> hashByEvent = hashByComponentAndEvent[systemEvent.ComponentId];
					if( !hashByEvent.ContainsKey( systemEvent.EventId ) )
					{
						hashByEvent.Add( systemEvent.EventId, new List<ISysEvent>() );
					}
					hashByEvent[systemEvent.EventId].Add( systemEvent );
				}
			}

			foreach( string cmpId in hashByComponentAndEvent.Keys )
			{
				newText += "IF pEventParam^.CmpIdProvider = " + cmpId + " THEN\r\n";
				Dictionary<string, List<ISysEvent>> hashByEvent = hashByComponentAndEvent[cmpId];
				foreach( string eventId in hashByEvent.Keys )
				{
					newText += "\tIF pEventParam^.EventId = " + eventId + " THEN\r\n";
					foreach( ISysEvent systemEvent in hashByEvent[eventId] )
					{
						newText += "\t\t" + SysEvent.GetSysEventPositionPragma( systemEvent.Position );
						if( APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq( 3, 5, 8, 0 ) )
						{
							newText += "\t\tIF pEventParam^.usParamId = " + systemEvent.ParameterId + " AND pEventParam^.usVersion >= " + systemEvent.ParameterVersion + " THEN\r\n";
						}
						else
						{
							newText += "\t\tIF pEventParam^.usParamId = " + systemEvent.ParameterId + " AND pEventParam^.usVersion = " + systemEvent.ParameterVersion + " THEN\r\n";
						}
						newText += "\t\t\t" + SysEvent.GetSysEventParamPointerName( systemEvent, systemEvent.Position ) + " := pEventParam^.pParameter;\r\n";
						newText += "\t\t\t" + systemEvent.FunctionToCallName + "(" + SysEvent.GetSysEventParamPointerName( systemEvent, systemEvent.Position ) + "^);\r\n";
						string stCallCounter = systemEvent.GetCallCounterVariable();
						newText += "\t\t\t" + stCallCounter + " := " + stCallCounter + " + 1;\r\n";
						// Returning right after the first successful handler prevents later
						// entries in the same event bucket from also running.
						newText += "\t\t\tRETURN;\r\n";
						newText += "\t\tEND_IF\r\n\r\n";
					}
					// This RETURN is reached when the event id matched but no parameter check
					// passed. It ends the callback without looking at other event ids of the same
					// component.
					newText += "\t\tRETURN;\r\n";
					newText += "\tEND_IF\r\n\r\n";
				}
				newText += "RETURN;\r\n";
				newText += "END_IF\r\n\r\n";
			}
			return newText;
		}

		/// <summary>
		/// Builds the declaration of the __getReset method. The property and call-monitoring
		/// attributes mark it as the getter behind the Reset variable declared in the function
		/// block.
		/// </summary>
		public static string CreateSystemEventResetPropertyGetInterface( TaskConfigObject tco )
		{
			string stText = "\r\n";
			stText += AttrHide;
			stText += ImplicitOn;
			stText += SignatureFlagTopLevel;
			stText += AttrProperty;
			stText += AttrMonitoringByCall;
			stText += LanguageModelContents.GetMessageGuidPragma(tco.MetaObject.ObjectGuid);
			stText += "METHOD " + SYSEVENTHANDLER_RESETPROPERTYGET_NAME + ": BOOL\r\n";
			stText += "VAR\r\n";
			stText += "\tReset: BOOL;\r\n";
			stText += "END_VAR\r\n";

			return stText;
		}

		/// <summary>
		/// The getter returns Reset. If __bReset is set, it first runs FB_EXIT(FALSE) and then
		/// FB_INIT(FALSE, FALSE), which closes and reopens every active event. It then clears the
		/// flag, so the restart happens once per time the flag is set.
		/// </summary>
		public static string CreateSystemEventResetPropertyGetBody( TaskConfigObject tco )
		{
			string newText = "\r\n";
			newText += AttrHide;
			newText += ImplicitOn;
			newText += SignatureFlagTopLevel;
			newText += LanguageModelContents.GetMessageGuidPragma(tco.MetaObject.ObjectGuid);

			newText += SYSEVENTHANDLER_RESETPROPERTYGET_NAME + " := Reset;\r\n";
			newText += "IF __bReset THEN\r\n";
			newText += "\tthis^." + SYSEVENTHANDLER_FBEXIT_NAME + "(FALSE);\r\n";
			newText += "\tthis^." + SYSEVENTHANDLER_FBINIT_NAME + "(FALSE, FALSE);\r\n";
			newText += "\t__bReset := FALSE;\r\n";
			newText += "END_IF" + "\r\n";

			return newText;
		}

		public static string CreateSystemEventHandlerGVL( TaskConfigObject tco )
		{
			string newText = "\r\n";
			newText += AttrHide;
			newText += ImplicitOn;
			newText += AttrLinkAlways;
			newText += LanguageModelContents.GetMessageGuidPragma(tco.MetaObject.ObjectGuid);
			newText += "VAR_GLOBAL\r\n";
			newText += "\t" + SYSEVENTS_HANDLERINSTANCE_NAME + ": " + SYSEVENTHANDLER_FUNKTIONBLOCK_NAME + ";\r\n";
			newText += "END_VAR\r\n";

			return newText;
		}

		public static string AttrHide
		{
			get
			{
				return "{attribute 'hide'}\r\n";
			}
		}

		public static string ImplicitOn
		{
			get
			{
				return "{implicit on}\r\n";
			}
		}

		public static string AttrLinkAlways
		{
			get
			{
				return "{attribute 'linkalways'}\r\n";
			}
		}

		public static string AttrProperty
		{
			get
			{
				return "{attribute 'property'}\r\n";
			}
		}

		public static string AttrGet
		{
			get
			{
				return "{attribute 'get'}\r\n";
			}
		}

		public static string AttrMonitoringByCall
		{
			get
			{
				return "{attribute 'monitoring' := 'call'}\r\n";
			}
		}

		/// <summary>
		/// In string.Format the doubled braces produce literal braces, so the output is "{attribute
		/// '&lt;flag name&gt;' := '1073741824'}" followed by a line break. The value is 2^30.
		/// </summary>
		public static string SignatureFlagTopLevel
		{
			get
			{
				return string.Format( "{{attribute '{0}' := '{1}'}}\r\n", CompileAttributes.ATTRIBUTE_SIGNATURE_FLAG, 1073741824L );
			}
		}

		/// <summary>
		/// Emits "CmpEventMgr.EventOpen(&lt;EventId&gt;, &lt;ComponentId&gt;, &lt;result&gt;);".
		/// The event id comes before the component id, and both are inserted verbatim without
		/// quoting, so they must already be valid IEC expressions.
		/// </summary>
		public static string SysEventOpenCall( ISysEvent sysevent, string stResultVariable )
		{
			return CMPEVENTMGR_NAMESPACE +
				".EventOpen(" +
				sysevent.EventId +
				", " + sysevent.ComponentId +
				", " + stResultVariable +
				");" + "\r\n";
		}

		/// <summary>
		/// Emits "CmpEventMgr.EventRegisterCallback(&lt;handle&gt;, &lt;interface&gt;,
		/// &lt;result&gt;);". FB_INIT passes "this^" as the interface argument, which registers the
		/// handler instance itself.
		/// </summary>
		public static string SysEventRegisterCallbackCall( string stHandleVar, string stInterface, string stResultVariable )
		{
			return CMPEVENTMGR_NAMESPACE +
				".EventRegisterCallback(" +
				stHandleVar +
				", " + stInterface +
				", " + stResultVariable +
				");" + "\r\n";
		}

		/// <summary>
		/// Emits "CmpEventMgr.EventUnregisterCallback(&lt;handle&gt;, &lt;interface&gt;);". This
		/// call has no result argument, so FB_EXIT does not check whether it succeeded.
		/// </summary>
		public static string SysEventUnregisterCallbackCall( string stHandleVar, string stInterface )
		{
			return CMPEVENTMGR_NAMESPACE +
				".EventUnregisterCallback(" +
				stHandleVar +
				", " + stInterface +
				");" + "\r\n";
		}

		/// <summary>
		/// Emits "CmpEventMgr.EventClose2(&lt;handle&gt;);". FB_EXIT emits this after unregistering
		/// and before clearing the handle variable.
		/// </summary>
		public static string SysEventClose2Call( string stHandleVar )
		{
			return CMPEVENTMGR_NAMESPACE +
				".EventClose2(" +
				stHandleVar +
				");" + "\r\n";
		}
	}
}
