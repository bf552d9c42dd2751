using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.ProjectInfoObject;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.DeviceEditor;

namespace PELTELOR.ElreVia.Breakpoints
{
	/// <summary>
	/// Class for the command to toggle breakpoints, 
	/// responsible for registering command in UI, 
	/// offering and executing batch command,
	/// access command information for UI
	/// </summary>
	[TypeGuid("{16992649-CE8C-42ab-8650-1FC941F95AFE}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_toggle_breakpoint.htm")]
	[AssociatedOnlineHelpTopic("core.Breakpoints.Breakpoints.chm::/Toggle_Breakpoint.htm")]
	public class ToggleBreakpointCommand : IStandardCommand
	{
		/// <summary>
		/// Guards against reentry: ExecuteBatch returns at once while a toggle is still running,
		/// and the finally block always clears the flag, even when the toggle throws.
		/// </summary>
		bool _bIsCommandoExecuting;

		#region [feature]
        /// <summary>
        /// see _pou_process_batch_command.htm
        /// </summary>
        /// <returns></returns>
        public string[] CreateBatchArguments()
        {
            // While flow control is active on the active application, the toggle is refused, but
            // only for applications that expose IOnlineApplication12.
            if (Common.FlowControlActive(Common.ActiveApplicationGuid)) 
            {
                IOnlineApplication pApp = APEnvironment.OnlineMgr.GetApplication(Common.ActiveApplicationGuid) as IOnlineApplication;
                if (pApp is IOnlineApplication12)
                {
                    APEnvironment.MessageService.Prompt(Strings.SwitchOffFlowControlPrompt,
                                                        PromptChoice.OK,
                                                        PromptResult.OK,
                                                        "SwitchOffFlowControlQuery");
                    // A single "!" argument tells ExecuteBatch that the user was already told and
                    // the command is cancelled. An empty array means "go ahead".
                    return new string[] { "!" }; // cancel the command
                }
            }
            return new string[0];
        }

		/// <summary>
		/// Tooltip text from localized strings
		/// </summary>
		public string ToolTipText
		{
			get { return Name; }
		}

		/// <summary>
		/// IsVisible
		/// </summary>
		/// <param name="bContextMenu">Is being requested for context menu?</param>
		/// <returns>Is visible</returns>
		public bool IsVisible(bool bContextMenu)
		{
		    // In a context menu the entry is shown only when it can run. In menus and toolbars it
		    // stays visible whenever the device supports breakpoints, even if it is disabled.
		    return bContextMenu ? Enabled : OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.Breakpoints);
		}

		/// <summary>
		/// LargeIcon, just return SmallIcon
		/// </summary>
		public Icon LargeIcon
		{
			get { return SmallIcon; }
		}
	
		/// <summary>
		/// Description from localized strings
		/// </summary>
		public string Description
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ToggleBreakpointCommandDescription"); }
		}

		/// <summary>
		/// Name from localized strings
		/// </summary>
		public string Name
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ToggleBreakpointCommandName"); }
		}
			
		/// <summary>
		/// Enabled if the editor in front is online with the active application
		/// and the device supports breakpoints
		/// </summary>
		public bool Enabled
		{
			get
			{
				if (APEnvironment.Engine.Projects.PrimaryProject == null)
					return false;
				if (APEnvironment.Engine.Frame == null)
					return false;
				if (!OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.Breakpoints))
					return false;
				// The editor in front must be online with exactly the active application. Device
				// editors are excluded, and an empty guid on either side disables the command.
				return APEnvironment.Engine.Frame.EditorViewInFront != null
					   && APEnvironment.Engine.Frame.EditorViewInFront is IHasOnlineMode
                       && !(APEnvironment.Engine.Frame.EditorViewInFront is IDeviceEditorFrame)
					   && ((IHasOnlineMode)APEnvironment.Engine.Frame.EditorViewInFront).OnlineState.OnlineApplication != System.Guid.Empty
                       && Common.ActiveApplicationGuid != System.Guid.Empty
					   && Common.ActiveApplicationGuid == ((IHasOnlineMode)(APEnvironment.Engine.Frame.EditorViewInFront)).OnlineState.OnlineApplication;
			}
		}

	    /// <summary>
		/// Execute command
		/// </summary>
		/// <param name="arguments"></param>
		public void ExecuteBatch(string[] arguments)
        {
			if (_bIsCommandoExecuting)
                return;

			// One argument is the cancel marker from CreateBatchArguments and ends the command
			// quietly. Any larger count is an error, because the command takes no real arguments.
			if(arguments == null)
				throw new ArgumentNullException("arguments");
			else if(arguments.Length == 1)
			    return;	// cancel already handled by controller
			else if(arguments.Length > 1)
				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);
			// Toggling needs an interactive frame, so headless batch runs are rejected.
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(BatchCommand);


			try
			{
				_bIsCommandoExecuting = true;
				BreakpointToggler.ToggleBreakpoint();
			}
			finally
			{
				_bIsCommandoExecuting = false;
			}
		}

		/// <summary>
		/// No operation
		/// </summary>
		public void AddedToUI()
		{
		}

		/// <summary>
		/// SmallIcon
		/// </summary>
		public Icon SmallIcon
		{
			get { return null; }
		}

		/// <summary>
		/// No operation
		/// </summary>
		public void RemovedFromUI()
		{
		}

		/// <summary>
		/// Category
		/// </summary>
		public Guid Category
		{
			get { return BreakpointCommandCategory.TypeGuid; }
		}

		/// <summary>
		/// TextualUIRepresentation
		/// </summary>
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		static readonly string[] BATCH_COMMAND = new string[] { "breakpoints", "toggle" };
		#endregion [feature]
	}
}
