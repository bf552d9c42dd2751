/*
 * Disables the breakpoint at the current editor position, as a command for menus and for scripts
 * under the path "breakpoints disable". It either disables the whole breakpoint or withdraws it
 * from a single instance path. Enabled and ExecuteBatch both locate the breakpoint through
 * Common.FindCurrentBreakpoint, which also yields the instance path of the current view. The
 * command is offered only while the front editor is online to the same application that Common
 * reports as active. ExecuteBatch takes no arguments, needs a frame, and guards against re-entry
 * with a per-instance flag that a finally block clears.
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
using System.Linq;
using PELTELOR.ElreVia.Core.Online;


namespace PELTELOR.ElreVia.Breakpoints
{
	/// <summary>
	///  Command to disable a breakpoint.
	/// </summary>
	[TypeGuid("{79F0A788-5E37-4F60-8C12-A320B09194C1}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_edit_breakpoint.htm")]
	public class DisableBreakpoint : IStandardCommand
	{

		#region Fields

        /// <summary>
        /// Batch path under which the command runs from a script.
        /// </summary>
        private static readonly string[] BATCH_COMMAND = new string[] { "breakpoints", "disable" };

		#endregion

		#region Command Object

		/// <summary>
		/// Set while ExecuteBatch runs, so a nested call arriving in that time returns at once
		/// without acting. Being an instance field, it only guards calls made on the same command
		/// object.
		/// </summary>
		private bool _bIsCommandoExecuting;

		#endregion

		#region IBatchExecutable Members

		/// <summary>
		/// Returns an empty array, matching the zero arguments that ExecuteBatch accepts.
		/// </summary>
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
		/// In a context menu the command shows only when it could run right now. In other menus it
		/// shows whenever the connected device supports breakpoint debugging, and Enabled then
		/// decides whether it can be clicked.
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
				return Strings.DisableBreakpointCommandDescription;
			}
		}

		public string Name
		{
			get
			{
				return Strings.DisableBreakpointCommandName;
			}
		}

        public bool Enabled
        {
			get
			{
				string strInstancePath;
				// The cast to BP yields null for breakpoints of other types, which makes the
				// command unavailable for them.
				BP iBP = Common.FindCurrentBreakpoint( out strInstancePath ) as BP;
				// Every condition must hold: the breakpoint is enabled in general and for the
				// current instance path, a project and a frame exist, and the device supports
				// breakpoints. The front editor must also be online to an application equal to the
				// active one. The casts to IHasOnlineMode are evaluated only after the preceding
				// null and type checks pass, because && short-circuits.
				return iBP != null
					&& iBP.IsEnabled
					&& iBP.IsEnabledForInstance(strInstancePath)
					&& APEnvironment.Engine.Projects.PrimaryProject != null 
					&& APEnvironment.Engine.Frame != null 
					&& OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DebugBreakpoint)
					&& APEnvironment.Engine.Frame.EditorViewInFront != null 
					&& APEnvironment.Engine.Frame.EditorViewInFront is IHasOnlineMode
					&& ((IHasOnlineMode)APEnvironment.Engine.Frame.EditorViewInFront).OnlineState.OnlineApplication != System.Guid.Empty
					&& Common.ActiveApplicationGuid != System.Guid.Empty
					&& Common.ActiveApplicationGuid == ((IHasOnlineMode)APEnvironment.Engine.Frame.EditorViewInFront).OnlineState.OnlineApplication;
            }
        }

		public void ExecuteBatch(string[] arguments)
		{
			// A call that arrives while this object is already executing is ignored rather than
			// queued.
			if( _bIsCommandoExecuting == true )
			{
				return;
			}

			if (arguments == null)
				throw new ArgumentNullException("arguments");

			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			// Without a frame there is no editor position to read, so the command refuses to run
			// outside an interactive session.
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(BatchCommand);

			try
			{
				this._bIsCommandoExecuting = true;

				string instancePath;
				BP breakpoint = Common.FindCurrentBreakpoint(out instancePath) as BP;

				if( breakpoint != null && breakpoint.IsEnabled )
				{
					// An empty instance path list counts as enabled for every instance, so the
					// breakpoint as a whole is disabled.
					if (breakpoint.InstancePaths.Count() == 0)
					{
						//If breakpoint is enabled for all instances, disable it
						APEnvironment.BPMgr.DisableBreakpoint(breakpoint);
					}
					else if (breakpoint.InstancePaths.Count() > 0
						&& string.IsNullOrEmpty(instancePath) == false
						&& breakpoint.IsEnabledForInstance(instancePath) == true)
					{
						// For an instance-restricted breakpoint, only the current path is removed.
						// For example, with paths A and B and the view on B, A stays enabled. An
						// empty current path, or one the breakpoint does not cover, leaves it
						// unchanged.
						APEnvironment.BPMgr.RemoveInstancePaths(breakpoint, new string[] { instancePath });
					}
				}
			}
			finally
			{
				// Cleared in finally so that an exception from the breakpoint manager does not
				// leave the command permanently blocked.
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
                // The icon is loaded from the resources of the assembly that holds this type,
                // under the given manifest name.
                return APEnvironment.Engine.ResourceManager.GetIcon( this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.DisabledBreakpoint.ico" );
			}
        }
       
        public void RemovedFromUI()
        {
			
        }

        public System.Guid Category
        {
			get
			{
				// Groups the command with the other breakpoint commands that return the same
				// category id.
				return BreakpointCommandCategory.TypeGuid;
			}
        }

		#endregion


		#region ICommandBatch Members

		public string[] BatchCommand
		{
			get
			{
				return DisableBreakpoint.BATCH_COMMAND;
			}
		}

		#endregion
    }
}
