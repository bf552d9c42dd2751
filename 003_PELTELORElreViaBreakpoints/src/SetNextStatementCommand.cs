/*
 * Moves execution of an application halted at a breakpoint to the statement under the editor
 * cursor and continues from there. It is available from menus or as the script command
 * "breakpoints setnextstatement", with no arguments. Enabled runs a chain of checks. The
 * application must be stopped at a breakpoint, and its current position must map through the
 * language model to a breakpoint that begins exactly there. The code generator must support the
 * operation, the cursor must lie in the same compiled POU as the halt position, and both positions
 * must share a try-catch scope. ExecuteBatch only looks up the breakpoint at the cursor and hands
 * it to the online application.
 */
using System;
using System.Text;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Settings;
using PELTELOR.ElreVia.DeviceEditor;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online.CommandObject;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.OnlineUI;


namespace PELTELOR.ElreVia.Breakpoints
{
	/// <summary>
    /// Command to set the next statement during execution and continue execution at the set position.
    /// </summary>
    [TypeGuid("{d7690922-1594-4dfa-8260-8a14213cf7f2}")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_set_next_statement.htm")]
    [AssociatedOnlineHelpTopic("core.Breakpoints.Breakpoints.chm::/Set_Next_Statement.htm")]
    public class SetNextStatementCommand : IStandardCommand
    {
        #region Fields

        private static readonly string[] BATCH_COMMAND = new string[] { "breakpoints", "setnextstatement" };

        #endregion



   		#region IBatchExecutable Members

		public string[] CreateBatchArguments()
		{
			return new string[] {};
		}

		#endregion
		

        #region ICommand Members

		public string ToolTipText
		{
			get
			{
				return this.Name;
			}
		}

		public bool IsVisible(bool bContextMenu)
		{
			// Outside context menus, the command shows whenever the device supports breakpoint
			// debugging. In a context menu it also needs the front editor to be the active view,
			// to be online, and not to be a device editor frame.
			return OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DebugBreakpoint)
				&& (!bContextMenu
					|| (APEnvironment.Engine.Projects.PrimaryProject != null
					&& APEnvironment.Engine.Frame != null
					&& APEnvironment.Engine.Frame.ActiveView == APEnvironment.Engine.Frame.EditorViewInFront
					&& APEnvironment.Engine.Frame.EditorViewInFront != null
					&& !(APEnvironment.Engine.Frame.EditorViewInFront is IDeviceEditorFrame)
					&& APEnvironment.Engine.Frame.EditorViewInFront is IHasOnlineMode
					&& ((IHasOnlineMode)APEnvironment.Engine.Frame.EditorViewInFront).OnlineState.OnlineApplication != System.Guid.Empty));
		}

		public System.Drawing.Icon LargeIcon
		{
			get
			{
				return this.SmallIcon;
			}
		}

		public string Description
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "SetNextStatementCommandDescription");
			}
		}

		public string Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "SetNextStatementCommandName");
			}
		}

		public bool Enabled
		{
			get
			{
				// Without an active application there is no halted program to redirect.
				if (Common.ActiveApplicationGuid == Guid.Empty)
				{
					return false;
				}

				if (!OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DebugBreakpoint))
				{
					return false;
				}

				IOnlineApplication oApp = APEnvironment.OnlineMgr.GetApplication( Common.ActiveApplicationGuid );
				// The application must exist, have a current position and be in the
				// BreakpointReached state. The front editor must also be online to some
				// application.
				if (oApp == null || oApp.CurrentPosition == null || oApp.ApplicationState != ApplicationState.BreakpointReached || oApp.CurrentPosition == null
					|| APEnvironment.Engine.Projects.PrimaryProject == null
					|| APEnvironment.Engine.Frame == null
					|| APEnvironment.Engine.Frame.EditorViewInFront == null
					|| !(APEnvironment.Engine.Frame.EditorViewInFront is IHasOnlineMode)
					|| ((IHasOnlineMode)APEnvironment.Engine.Frame.EditorViewInFront).OnlineState.OnlineApplication == System.Guid.Empty)
				{
					return false;	
				}


				// check Language Model, symbolized position has to be a breakpoint
				ICompileContext oMainCC = LMHelper.GetCompileContext( Common.ActiveApplicationGuid );
				// The compile context of the active application is used to translate the halt
				// position back into language model terms.
				ICompiledPOU oCompiledElementPouForPosition;
				// Maps the halt position, given as memory area and absolute offset, to a
				// breakpoint, and outputs the compiled POU that contains it.
				IBreakpoint oBreakpoint = oMainCC.GetBreakpointByCodePosition( oApp.CurrentPosition.Area, (uint) oApp.CurrentPosition.Offset, out oCompiledElementPouForPosition );
				// A halt position with no breakpoint in the language model cannot be used.
				if( oBreakpoint == null )
				{
					return false;
				}


				// check if codegenerator support SNS 
				ICodegenerator2 oCodegenerator = oMainCC.Codegenerator as ICodegenerator2;
				// The code generator must implement ICodegenerator2 and report support for set
				// next statement.
				if( oCodegenerator == null || oCodegenerator.SupportSetNextStatement == false )
				{
					return false;
				}


				// code checks - switching is only possible within the same statement
				if (oBreakpoint.Offset != oApp.CurrentPosition.Offset - oCompiledElementPouForPosition.CompiledCode.Location.Offset)
				{
					// The halt position must be the exact start of the breakpoint. The
					// POU-relative offset is the absolute offset minus the start of the POU's
					// code; for example, absolute 320 in code starting at 256 gives 64, which must
					// equal the breakpoint's own offset.
					return false;
				}

				// check position in editor
				ICompiledPOU oCompiledElementPouForEditor;
				IBP oEditorPositions;
				// Finds the breakpoint position at the editor cursor and the compiled POU that
				// contains it.
				IBreakpoint oBreakpointForEditor = APEnvironment.BPMgr.GetBreakpointByCurrentEditorPosition(out oCompiledElementPouForEditor, out oEditorPositions);


				// The target must be in the same compiled POU as the halt position, compared by
				// reference. A null POU for the halt position also refuses.
				if (oCompiledElementPouForPosition == null || oCompiledElementPouForPosition != oCompiledElementPouForEditor)
				{
					return false;
				}


				// BP for position from editor
				IBreakpoint4 breakpointInEditor = oBreakpointForEditor as IBreakpoint4;

				// BP of where SNS should be performed
				IBreakpoint4 breakpointInRunningCode = oBreakpoint as IBreakpoint4;

				// A jump into or out of a different try-catch scope is refused.
				if (TryCatchScopeChanged(breakpointInRunningCode, breakpointInEditor))
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Reports a scope change only when both breakpoints implement IBreakpoint4 and carry
		/// different TryCatchId values. If either lacks that interface, no change is reported and
		/// the check does not block the command.
		/// </summary>
		private bool TryCatchScopeChanged(IBreakpoint4 breakpoint1, IBreakpoint4 breakpoint2)
		{
			if (breakpoint1 == null || breakpoint2 == null)
			{
				return false;
			}
			return breakpoint1.TryCatchId != breakpoint2.TryCatchId;
		}

        /// <summary>
        /// None of the checks in Enabled are repeated here. Execution relies on the cursor lookup
        /// and on the online application.
        /// </summary>
        public void ExecuteBatch(string[] arguments)
        {
			if (arguments == null)
				throw new ArgumentNullException("arguments");

			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(SetNextStatementCommand.BATCH_COMMAND, arguments.Length, 0);

			if (arguments == null)
				throw new ArgumentNullException("arguments");

			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			// A frame is required, because the target is read from the editor cursor.
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(BatchCommand);

			ICompiledPOU oCompiledElement;
			IBP oCurrentEditorPosition;
			IBreakpoint oBreakpointForEditor = APEnvironment.BPMgr.GetBreakpointByCurrentEditorPosition(out oCompiledElement, out oCurrentEditorPosition);
			// All three outputs of the lookup must be present. Otherwise, or when no online
			// application exists for the active id, the command does nothing and reports nothing.
			if (oBreakpointForEditor != null && oCompiledElement != null && oCurrentEditorPosition != null)
			{
				IOnlineApplication oApp = APEnvironment.OnlineMgr.GetApplication(Common.ActiveApplicationGuid);
				if (oApp != null)
				{
					// The application object receives the cursor breakpoint and its POU and
					// carries out the change of position.
					oApp.SetNextStatement(oBreakpointForEditor, oCompiledElement);
				}
			}
        }
        
        public void AddedToUI()
        {
        }

        public System.Drawing.Icon SmallIcon
        {
			get
			{
				// The icon is loaded from this assembly's resources under the given manifest name.
				return APEnvironment.Engine.ResourceManager.GetIcon( this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.SetNextStatementSmall.ico" );
			}
        }
       
        public void RemovedFromUI()
        {
        }

        public Guid Category
        {
			get
			{
				// Shares the breakpoint command category with the other commands in this group.
				return BreakpointCommandCategory.TypeGuid;
			}
        }
        #endregion

		#region ICommandBatch Members

		public string[] BatchCommand
		{
			get
			{
				return SetNextStatementCommand.BATCH_COMMAND;
			}
		}

		#endregion
    }
}
