using System;
using System.Drawing;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Breakpoints
{
	/// <summary>
	/// Class for the command to show next onlinestatement, 
	/// responsible for registering command in UI, 
	/// creating and executing batch command,
	/// access command information for UI
	/// </summary>
	[TypeGuid("{0D232328-C966-41a2-9869-B86ED063B225}")]
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_show_next_statement.htm")]
	[AssociatedOnlineHelpTopic("core.Breakpoints.Breakpoints.chm::/Show_Current_Statement.htm")]
	public class ShowCurrentStatementCommand : IStandardCommand
	{
		/// <summary>
		/// These words form the textual batch command name and are also used in the exceptions that
		/// ExecuteBatch throws.
		/// </summary>
		static readonly string[] BATCH_COMMAND = new string[] { "breakpoints", "showcurrentstatement" };

		/// <summary>
		/// c'tor
		/// register at current position changed
		/// </summary>
		public ShowCurrentStatementCommand()
		{
			// The handler is subscribed for the life of the command and is never removed here.
			APEnvironment.OnlineMgr.CurrentPositionChanged += new PELTELOR.ElreVia.Core.Online.CurrentPositionChangedEventHandler(OnCurrentPositionChanged);
		}	

		#region ICommand Members

		/// <summary>
		/// we don't support batch command
		/// </summary>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}

		/// <summary>
		/// tooltip text from localized strings
		/// </summary>
		public string ToolTipText
		{
			get
			{
				return Name;
			}
		}

		/// <summary>
		/// command is visible if not a context menu
		/// </summary>
		public bool IsVisible(bool bContextMenu)
		{
			return !bContextMenu && OnlineDeviceFeatureHelper.CheckFeatureSupport (OnlineFeatureEnum.Breakpoints);
		}
		/// <summary>
		/// Largeicon, just return smallicon
		/// </summary>
		public Icon LargeIcon
		{
			get
			{
				return SmallIcon;
			}
		}

		/// <summary>
		/// Description from localized strings
		/// </summary>
		public string Description
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ShowCurrentStatementCommandDescription");
			}
		}

		/// <summary>
		/// Name from localized strings
		/// </summary>
		public string Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ShowCurrentStatementCommandName");
			}
		}
		
		/// <summary>
		/// command is only enabled if logged in and the application is running
		/// </summary>
		public bool Enabled
		{
			get
			{
				if (Common.ActiveApplicationGuid == System.Guid.Empty)
					return false;
			
				if (!OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.Breakpoints))
					return false;
				
				IOnlineApplication pOnline = APEnvironment.OnlineMgr.GetApplication(Common.ActiveApplicationGuid);
				return pOnline != null && pOnline.IsLoggedIn && pOnline.ApplicationState == ApplicationState.running;
			}
		}

		/// <summary>
		/// Execute command
		/// </summary>
		/// <param name="arguments"></param>
		public void ExecuteBatch(string[] arguments)
		{
			if (arguments == null)
				throw new ArgumentNullException("arguments");
			if (arguments.Length != 0)
				throw new BatchTooManyArgumentsException(BATCH_COMMAND, arguments.Length, 0);
			if(APEnvironment.Engine.Frame == null)
				throw new BatchInteractiveException(BATCH_COMMAND);

			// Failures are reported to the user as an error message and are not thrown back to the
			// caller.
			try
			{
				ShowCurrentStatement();
			} 
			catch(Exception e)
			{
				APEnvironment.MessageService.Error(e.ToString(), "ShowCurrentStatementCommandError");
			}
		}

		void ShowCurrentStatement()
		{
			int nUsingResource = -1;
			System.Guid usingProjectGuid = Guid.Empty;
			long lPositionCombination = -1;
			int nGeneratingProject;
			string usingResourcePath = string.Empty;
			string strFileName;
			int nLineInFile;
			bool hasCallStackPosition = false;

			IOnlineApplication10 pOnline = APEnvironment.OnlineMgr.GetApplication(Common.ActiveApplicationGuid) as IOnlineApplication10;
			if (pOnline == null)
				return;
			Guid gdCode, gdData;
			APEnvironment.LanguageModelMgr.GetDownloadIds(Common.ActiveApplicationGuid, out gdCode, out gdData);
			// If the code or data id on the device differs from the last download, source
			// positions could point to the wrong lines, so nothing is shown.
			if (!gdData.Equals(pOnline.DataId) || !gdCode.Equals(pOnline.CodeId))
				return;

            ICommandManager9 cmdMgr = APEnvironment.Engine.CommandManager as ICommandManager9;
       
            bool customCommandCalled = false;
            if (cmdMgr != null)
            {
                // This guid is the same as this class's TypeGuid. A customized command can disable
                // the jump, and when it is enabled it also allows the jump while the application
                // is stopped.
                var customizedCommand = cmdMgr.GetCustomizedCommand ( new Guid("0D232328-C966-41a2-9869-B86ED063B225"));
                if (customizedCommand != null)
                {
                   if (customizedCommand.GetEnabled(this) == false)
                       return;
                    else
                       customCommandCalled = true;
                }
            }

			if (!customCommandCalled && pOnline.ApplicationState == ApplicationState.stopped)
				return;
            
			if (pOnline.CurrentPosition != null && pOnline.CallStack.Length > 0)
			{
				// search for editor to be opened, walking through the call stack in order
				for (int i = 0; i < pOnline.CallStack.Length; i++)
				{
					IDataLocationInformation locInfo = null;
					if (pOnline.CallStack[i] is ICallStackEntry2)
						locInfo = (pOnline.CallStack[i] as ICallStackEntry2).LocationInformation;
					if (locInfo == null || locInfo.SourcePosition == null)
						continue;
					// A frame is used if its project source is available. When the application is
					// not running, the first frame that has any source position is used instead.
					if (Common.IsSourceForProjectAvailable(locInfo.SourcePosition.ProjectHandle) || pOnline.ApplicationState != ApplicationState.running)
					{
						nUsingResource = locInfo.SourcePosition.ProjectHandle;
						usingProjectGuid = locInfo.SourcePosition.ObjectGuid;
						// The position and its offset are merged into the single long value that
						// OpenOnlineEditorView expects.
						lPositionCombination = PositionHelper.CombinePosition(locInfo.SourcePosition.Position, locInfo.SourcePosition.PositionOffset);
						usingResourcePath = locInfo.EditorInstancePath;
						hasCallStackPosition = true;
						break;
					}
				}
			}
 
			if (hasCallStackPosition)
			{
				Common.OpenOnlineEditorView(nUsingResource, usingProjectGuid, lPositionCombination, usingResourcePath);
				return;
			}
			// at this point another application or editor of another component might
			// set pos, so the breakpoint manager only knows the last position, still better than nothing
			if (APEnvironment.BPMgr.GetCurrentStatement(Common.ActiveApplicationGuid, out nUsingResource, out usingProjectGuid, out lPositionCombination, out nGeneratingProject, out usingResourcePath, out strFileName, out nLineInFile))
            {
			   Common.OpenOnlineEditorView(nUsingResource, usingProjectGuid, lPositionCombination, usingResourcePath);
            }
        }

		/// <summary>
		/// No operation
		/// </summary>
		public void AddedToUI()
		{
		}

		/// <summary>
		/// SmallIcon in menus and toolbars
		/// </summary>
		public Icon SmallIcon
		{
			get 
			{ 
				return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.ShowCurrentStatementSmall.ico"); 
			}
		}

		/// <summary>
		/// No operation
		/// </summary>
		public void RemovedFromUI()
		{
		}

		/// <summary>
		/// which category are we registered in?
		/// </summary>
		public Guid Category
		{
			get
			{
				return BreakpointCommandCategory.TypeGuid;
			}
		}

		/// <summary>
		/// TextualUIRepresentation
		/// </summary>
		public string[] BatchCommand
		{
			get { return BATCH_COMMAND; }
		}

		#endregion

		/// <summary>
		/// eventhandler for command
		/// </summary>
		/// <param name="sender">IOnlineManager</param>
		/// <param name="e">Eventargs</param>
		void OnCurrentPositionChanged(object sender, OnlineEventArgs e)
		{
			try
			{
				// Only position changes of the active application move the editor, and only when a
				// UI frame exists. Exceptions are swallowed so the event source is not affected.
				if (APEnvironment.Engine.Frame != null && e.GuidObject == Common.ActiveApplicationGuid)
				    ShowCurrentStatement();
			}
			catch
			{
			}
		}
    }
}
