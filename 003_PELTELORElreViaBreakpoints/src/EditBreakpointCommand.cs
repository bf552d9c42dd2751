/*
 * Opens a dialog to edit the breakpoint at the current editor position. When the user confirms, it
 * replaces the old breakpoint with the one the dialog returns and restores the previous enabled or
 * disabled state. It runs from menus or as the script command "breakpoints edit", with no
 * arguments. Enabled requires a breakpoint at the cursor and a front editor online to the active
 * application. ExecuteBatch repeats the breakpoint lookup itself, and a per-instance flag keeps it
 * from re-entering while the modal dialog is open.
 */
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Settings;
using PELTELOR.ElreVia.Core.UI.Commanding;
using PELTELOR.ElreVia.DeviceEditor;
using PELTELOR.ElreVia.OnlineUI;
using System.Diagnostics;
using PELTELOR.ElreVia.Core.Online;


namespace PELTELOR.ElreVia.Breakpoints
{
	/// <summary>
	///  Command to edit the selected breakpoint.
	/// </summary>
	[TypeGuid("{8DE52F68-1388-4FC5-B2E1-D640C4C5A3D6}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_edit_breakpoint.htm")]
	public class EditBreakpointCommand : IStandardCommand
	{
		#region Fields


        private static readonly string[] BATCH_COMMAND = new string[] { "breakpoints", "edit" };

		#endregion

		#region Command Object

		/// <summary>
		/// Set for the whole of ExecuteBatch, including the time the modal dialog is shown. A
		/// second invocation on this object during that time returns without opening another
		/// dialog.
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
				return Strings.EditBreakpointCommandDescription;
			}
		}

		public string Name
		{
			get
			{
				return Strings.EditBreakpointCommandName;
			}
		}

        public bool Enabled
        {
			get
			{
				// Unlike the enable and disable commands, any breakpoint found qualifies, whatever
				// its type or enabled state. The remaining checks require the front editor to be
				// online to the same application that Common reports as active.
				return Common.FindCurrentBreakpoint() != null
					&& APEnvironment.Engine.Projects.PrimaryProject != null 
					&&  APEnvironment.Engine.Frame != null 
					&& OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DebugBreakpoint)
					&& APEnvironment.Engine.Frame.EditorViewInFront != null 
					&& APEnvironment.Engine.Frame.EditorViewInFront is IHasOnlineMode
					&& ((IHasOnlineMode)APEnvironment.Engine.Frame.EditorViewInFront).OnlineState.OnlineApplication != System.Guid.Empty
					&& Common.ActiveApplicationGuid != System.Guid.Empty
					&& Common.ActiveApplicationGuid == ((IHasOnlineMode)APEnvironment.Engine.Frame.EditorViewInFront).OnlineState.OnlineApplication
					;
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

			// A frame is required because the dialog is shown modally over the main frame form.
			if (APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(BatchCommand);

			try
			{
				// Set before any dialog appears, and cleared in finally even if the dialog or the
				// breakpoint manager throws.
				this._bIsCommandoExecuting = true;


				// Get all necessary objects
				Debug.Assert( APEnvironment.Engine.Projects.PrimaryProject != null);
				Debug.Assert( APEnvironment.Engine.Frame                    != null);
				IHasOnlineMode iOnline = APEnvironment.Engine.Frame.EditorViewInFront as IHasOnlineMode;
				Debug.Assert( iOnline != null );
				Debug.Assert( iOnline.OnlineState.OnlineApplication != System.Guid.Empty );

				// Open breakpoint dialog
				IBP iBreakpoint = Common.FindCurrentBreakpoint();
				if( iBreakpoint != null )
				{

					// Whether this is a data breakpoint is passed to Initialize. Obtaining that
					// flag requires the breakpoint to implement IBP5.
					bool bIsData = (iBreakpoint as IBP5).IsDataBreakpoint();
					BreakpointDialog oDialog = new BreakpointDialog();
					// The dialog is initialized with an id built from the primary project's handle
					// and its active application.
					ObjectId objectId = new ObjectId( APEnvironment.Engine.Projects.PrimaryProject.Handle, APEnvironment.Engine.Projects.PrimaryProject.ActiveApplication );
					oDialog.Initialize(objectId, iBreakpoint, bIsData, true);
					// Captured before the dialog runs, because the old breakpoint is cleared
					// afterwards and the new one's state is set from this value.
					bool bWasEnabled = iBreakpoint.IsEnabled;
					// Any result other than OK leaves the existing breakpoint untouched.
					DialogResult iDialogResult = oDialog.ShowDialog( APEnvironment.FrameForm );

					// OK was pressed
					if( iDialogResult == DialogResult.OK )
					{
						// clear the old breakpoint
						APEnvironment.BPMgr.ClearBreakpoint( iBreakpoint );

						// set new breakpoint
						APEnvironment.BPMgr.SetBreakpoint( oDialog.Breakpoint );

						// After the clear-and-set, an explicit enable or disable gives the new
						// breakpoint the state the old one had. For example, a disabled breakpoint
						// that is edited and confirmed stays disabled.
						if( bWasEnabled )
						{
							APEnvironment.BPMgr.EnableBreakpoint( oDialog.Breakpoint );
						}
						else
						{
							APEnvironment.BPMgr.DisableBreakpoint(oDialog.Breakpoint);
						}
					}
				}

			}
			finally
			{
				// Always released, so a failed edit does not block later invocations.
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
                return APEnvironment.Engine.ResourceManager.GetIcon( this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.BreakpointPropertiesSmall.ico" );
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
				return EditBreakpointCommand.BATCH_COMMAND;
			}
		}

		#endregion
    }
}
