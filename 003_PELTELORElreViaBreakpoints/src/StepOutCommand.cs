/*
 * Steps the active application out of the current routine, from menus or as the script command
 * "breakpoints stepout", with no arguments. It shares the static flag
 * StepOverCommand.s_bSteppingActive with StepOverCommand. While the flag is set, this command is
 * disabled and its ExecuteBatch returns at once. Whether a step out is possible at all is decided
 * by APEnvironment.BPMgr.CanStepOut.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Settings;
using PELTELOR.ElreVia.Core.UI.Commanding;
using PELTELOR.ElreVia.Core.Online;


namespace PELTELOR.ElreVia.Breakpoints
{
	/// <summary>
	///  Command to step out of the current routine.
	/// </summary>
	[TypeGuid("{417B5C5C-2BB4-4eb6-B19D-4513281BACB0}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_step_out.htm")]
	[AssociatedOnlineHelpTopic("core.Breakpoints.Breakpoints.chm::/Step_Out.htm")]
	public class StepOutCommand : IStandardCommand
	{
		#region Fields

        private static readonly string[] BATCH_COMMAND = new string[] { "breakpoints", "stepout" };

		#endregion

		#region IBatchExecutable Members

		public string[] CreateBatchArguments()
		{
			return new string[] { };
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
		/// Shown only in regular menus, never in context menus, and only when the device supports
		/// breakpoint debugging.
		/// </summary>
		public bool IsVisible(bool bContextMenu)
		{
			return (!bContextMenu)
				&& OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DebugBreakpoint);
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
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "StepOutCommandDescription");
			}
		}

		public string Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "StepOutCommandName");
			}
		}

		public bool Enabled
		{
			get
			{
				// Unavailable while the shared stepping flag is set. Otherwise it needs an active,
				// online application, device support, and the breakpoint manager's permission.
				return (!StepOverCommand.s_bSteppingActive)
				&& Common.ActiveApplicationGuid != Guid.Empty
				&& Common.IsApplicationOnline( Common.ActiveApplicationGuid )
				&& OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DebugBreakpoint)
				&& APEnvironment.BPMgr.CanStepOut(Common.ActiveApplicationGuid);
			}
		}

		public void ExecuteBatch(string[] arguments)
		{
			// Returns silently while a step is in progress. The flag is set before the argument
			// checks, and the finally block clears it even when those checks throw.
			if (StepOverCommand.s_bSteppingActive)
				return;

			StepOverCommand.s_bSteppingActive = true;
			try
			{
				if (arguments == null)
					throw new ArgumentNullException("arguments");

				if (arguments.Length != 0)
					throw new BatchTooManyArgumentsException(StepOutCommand.BATCH_COMMAND, arguments.Length, 0);

				// Unlike the other breakpoint commands, there is no frame check here; the step
				// acts directly on the active application.
				APEnvironment.BPMgr.StepOut(Common.ActiveApplicationGuid);
			}
			finally
			{
				StepOverCommand.s_bSteppingActive = false;
			}
		}

		public void AddedToUI()
		{
		}

		public System.Drawing.Icon SmallIcon
		{
			get
			{
                return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.StepOutSmall.ico");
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
				return StepOutCommand.BATCH_COMMAND;
			}
		}

		#endregion

	}
}
