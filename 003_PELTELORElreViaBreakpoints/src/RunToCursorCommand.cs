/*
 * Lets the active application run until it reaches the code position under the editor cursor, from
 * menus or as the script command "breakpoints runtocursor", with no arguments. Visibility,
 * availability and execution all refer to the application that Common reports as active. Whether
 * running to the cursor is possible is left to APEnvironment.BPMgr.CanRunToCursor. Unlike the
 * enable, disable and edit commands, this class keeps no re-entry flag.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Settings;
using PELTELOR.ElreVia.Core.UI.Commanding;
using PELTELOR.ElreVia.DeviceEditor;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online.CommandObject;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.LanguageModelUtilities;


namespace PELTELOR.ElreVia.Breakpoints
{
	/// <summary>
	///  Command to run the application to the cursor position.
	/// </summary>
	[TypeGuid("{3040e1af-a3d0-444f-8905-db5643f7bfbc}")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_run_to_cursor.htm")]
    [AssociatedOnlineHelpTopic("core.Breakpoints.Breakpoints.chm::/Run_to_Cursor.htm")]
    public class RunToCursorCommand : IStandardCommand
	{

		#region Fields

        private static readonly string[] BATCH_COMMAND = new string[] { "breakpoints", "runtocursor" };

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
		/// Outside context menus, the command shows whenever the device supports breakpoint
		/// debugging. In a context menu it also needs the front editor to be the active view, to be
		/// online, and not to be a device editor frame.
		/// </summary>
		public bool IsVisible(bool bContextMenu)
		{
			return OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DebugBreakpoint)
				&& (!bContextMenu
					||(APEnvironment.Engine.Projects.PrimaryProject != null
					&&  APEnvironment.Engine.Frame != null 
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
                // Name and description are looked up by resource key through the resource manager
                // rather than through generated Strings properties.
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "RunToCursorCommandDescription");
            }
		}

		public string Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "RunToCursorCommandName");
			}
		}

        public bool Enabled
        {
			get
			{
				// The front editor must be online to some application, and separately the active
				// application must be online and permit run to cursor. The two application ids are
				// not compared here, unlike in the enable and disable commands.
				return APEnvironment.Engine.Projects.PrimaryProject != null 
						&& APEnvironment.Engine.Frame != null
						&& OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DebugBreakpoint)
						&& APEnvironment.Engine.Frame.EditorViewInFront != null
						&& APEnvironment.Engine.Frame.EditorViewInFront is IHasOnlineMode
						&& ((IHasOnlineMode)APEnvironment.Engine.Frame.EditorViewInFront).OnlineState.OnlineApplication != System.Guid.Empty
						&& Common.IsApplicationOnline( Common.ActiveApplicationGuid )
						&& APEnvironment.BPMgr.CanRunToCursor( Common.ActiveApplicationGuid );
            }
        }



		public void ExecuteBatch(string[] arguments)
		{
			// The batch form takes no arguments; any argument is rejected with the expected count
			// of zero.
			if (arguments == null)
				throw new ArgumentNullException("arguments");

			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(RunToCursorCommand.BATCH_COMMAND, arguments.Length, 0);

			if (arguments == null)
				throw new ArgumentNullException("arguments");

			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

			// A frame is required, because the target is the cursor position in an editor.
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(BatchCommand);

			// Acts on the active application and does not consult Enabled first, so callers from
			// scripts get whatever the breakpoint manager does in the current state.
			APEnvironment.BPMgr.RunToCursor(Common.ActiveApplicationGuid);
        }

        public void AddedToUI()
        {
        }

        public System.Drawing.Icon SmallIcon
        {
			get
			{
                // The icon is loaded from this assembly's resources under the given manifest name.
                return APEnvironment.Engine.ResourceManager.GetIcon( this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.RunToCursorSmall.ico" );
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
				return RunToCursorCommand.BATCH_COMMAND;
			}
		}

		#endregion
	}
}
