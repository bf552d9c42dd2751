/*
 * Enables the breakpoint at the current editor position in one of three ways: for every instance,
 * for only the instance path the view shows, or by adding that path to an instance-restricted
 * breakpoint. It runs from menus or as the script command "breakpoints enable", with no arguments.
 * Enabled and ExecuteBatch both obtain the breakpoint and the instance path from
 * Common.FindCurrentBreakpoint. The command is offered while the front editor is online to the
 * active application and flow control is not active for it. A per-instance flag, cleared in
 * finally, keeps ExecuteBatch from re-entering.
 */
using System;
using PELTELOR.ElreVia.Core.UI.Commanding;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Settings;
using PELTELOR.ElreVia.DeviceEditor;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.Core.Online;


namespace PELTELOR.ElreVia.Breakpoints
{
	/// <summary>
	///  Command to enable a breakpoint.
	/// </summary>
	[TypeGuid("{54CBCD5F-8EDB-4261-90C2-9D3B83758B58}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_edit_breakpoint.htm")]
	public class EnableBreakpoint : IStandardCommand
	{

		#region Fields

        private static readonly string[] BATCH_COMMAND = new string[] { "breakpoints", "enable" };

		#endregion

		#region Command Object

		/// <summary>
		/// Guards ExecuteBatch against nested calls on the same object; it is true only between
		/// entering the try block and its finally.
		/// </summary>
		private bool _bIsCommandoExecuting;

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

		/// <summary>
		/// Context menus show the command only when it is currently usable. Other menus show it
		/// whenever the device supports breakpoint debugging.
		/// </summary>
		public bool IsVisible(bool bContextMenu)
		{
			if ( bContextMenu )
			{
				return Enabled;
			}
			else
			{
				return OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DebugBreakpoint);
			}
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
				return Strings.EnableBreakpointCommandDescription;
			}
		}

		public string Name
		{
			get
			{
				return Strings.EnableBreakpointCommandName;
			}
		}

        public bool Enabled
        {
			get
			{
				string strInstancePath;
				// Only breakpoints of type BP qualify; any other type casts to null and disables
				// the command.
				BP iBP = Common.FindCurrentBreakpoint( out strInstancePath ) as BP;
				// Offered when the breakpoint is not enabled for the current instance path. This
				// covers both a fully disabled breakpoint and one enabled only for other
				// instances. It is refused while flow control is active for the active
				// application, a check the disable command does not make.
				return iBP != null
					&& iBP.IsEnabledForInstance(strInstancePath) == false
					&& APEnvironment.Engine.Projects.PrimaryProject != null 
					&& APEnvironment.Engine.Frame != null 
					&& OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DebugBreakpoint)
					&& APEnvironment.Engine.Frame.EditorViewInFront != null 
					&& APEnvironment.Engine.Frame.EditorViewInFront is IHasOnlineMode
					&& ((IHasOnlineMode)APEnvironment.Engine.Frame.EditorViewInFront).OnlineState.OnlineApplication != System.Guid.Empty
					&& Common.ActiveApplicationGuid != System.Guid.Empty
					&& Common.ActiveApplicationGuid == ((IHasOnlineMode)APEnvironment.Engine.Frame.EditorViewInFront).OnlineState.OnlineApplication
					&& Common.FlowControlActive( Common.ActiveApplicationGuid ) == false;
            }
        }

		public void ExecuteBatch(string[] arguments)
		{
			if( _bIsCommandoExecuting == true )
			{
				return;
			}

			if (arguments == null)
				throw new ArgumentNullException("arguments");

			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			// A frame is required because the breakpoint is taken from the current editor
			// position.
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(BatchCommand);

			try
			{
				this._bIsCommandoExecuting = true;

				string instancePath;
				BP breakpoint = Common.FindCurrentBreakpoint(out instancePath) as BP;

				if( breakpoint != null )
				{
					// Case one is a disabled breakpoint with no instance path. The path list is
					// cleared first, which counts as every instance, and the breakpoint is then
					// enabled.
					if (breakpoint.IsEnabled == false
						&& string.IsNullOrEmpty(instancePath))
					{
						//If breakpoint was disabled (InstancePaths == 0), enable breakpoint for all instances
						APEnvironment.BPMgr.SetInstancePaths(breakpoint, new string[]{});
						APEnvironment.BPMgr.EnableBreakpoint(breakpoint);
					}
					else if (breakpoint.IsEnabled == false
						&& string.IsNullOrEmpty(instancePath) == false)
					{
						//If breakpoint was disabled (InstancePaths == 0), enable breakpoint for only one instance
						APEnvironment.BPMgr.SetInstancePaths(breakpoint, new string[]{instancePath});
						// Case two is a disabled breakpoint viewed through an instance. The list
						// is set to just that path before enabling, so the other instances stay
						// off.
						APEnvironment.BPMgr.EnableBreakpoint(breakpoint);
					}
					else if (breakpoint.IsEnabled
						&& breakpoint.IsEnabledForInstance(instancePath) == false)
					{
						// Case three is a breakpoint already enabled, but not for this instance.
						// The path is appended to the existing list; for example, paths A plus
						// current B gives A and B. A breakpoint already enabled for the instance
						// matches no branch and is left unchanged.
						APEnvironment.BPMgr.AddInstancePaths(breakpoint, new string[] { instancePath });
					}
				}
			}
			finally
			{
				// Released even when the breakpoint manager throws.
				this._bIsCommandoExecuting = false;
			}
        }

        public void AddedToUI()
        {
			
        }

        public System.Drawing.Icon SmallIcon
        {
			get
			{
                return APEnvironment.Engine.ResourceManager.GetIcon( this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.EnabledBreakpoint.ico" );
			}
        }
       
        public void RemovedFromUI()
        {
			
        }

        public System.Guid Category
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
				return EnableBreakpoint.BATCH_COMMAND;
			}
		}

		#endregion
    }
}
