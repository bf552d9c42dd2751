using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.OnlineUI;

namespace PELTELOR.ElreVia.Breakpoints
{

	/// <summary>
	/// Command zum Oeffnen der Breakpoint-Liste
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_dlg_breakpoint_properties.htm")]
	[AssociatedOnlineHelpTopic("core.Breakpoints.View.chm::/breakpoints_dialog.htm")]
	[TypeGuid("{8008CD5A-234D-49f6-B2FC-9F6C5D6C87A7}")]
	public class ViewBreakpointsCommand : PELTELOR.ElreVia.Core.Commands.IStandardCommand
	{
		#region ICommand

		/// <summary>
		/// Erzeugt ein Array mit Argumenten, welche geeignet sind, den Aufruf "execute" von <see cref="ICommand"/> 
		/// zu parametrisieren. Um diese Argumente "execute" spaeter uebergeben zu koennen, muessen diese channel-aehnlich
		/// serialisiert werden (z.B. mit den statischen Funktionen innerhalb der Klasse ArrayChannelUtility).
		/// </summary>
		/// <returns>Array von argumenten, kann auch leer sein</returns>
		public string[] CreateBatchArguments()
		{
			// No arguments are ever produced, which matches ExecuteBatch rejecting any.
			return new string[0];
		}
		
		/// <summary>
		/// Der Text, der in einem Tool-Tipp angezeigt wird. Im Normalfall wird hier <see cref="Name"/> zurueckgegeben.
		/// </summary>
		public string ToolTipText
		{
			get
			{
				return this.Name;
			}
		}
		
		/// <summary>
		/// Wird aufgerufen, damit das Kommando in der GUI platziert werden kann, ob es als Anzschaltflaeche in der Menueleiste 
		/// oder einer Toolbar angezeigt wird, oder ob es ausschliesslich in Kontextmenues erreichbar sein soll. 
		/// </summary>
		/// <param name="bContextMenu">True falls das Kommando zur Platzierung in einem Kontextmenu abgefragt wird.</param>
		/// <returns>True falls das Kommando im aktuellen Kontext (welcher auch immer dies bedeuten mag) platziert/angezeigt werden soll.</returns>
		public bool IsVisible(bool bContextMenu)
		{
			// Shown only in the main menu and toolbars, never in context menus.
			return (!bContextMenu);
		}

		/// <summary>
		/// Das grosse Icon fuer das Kommando.
		/// </summary>
		public Icon LargeIcon
		{
			get
			{
				return this.SmallIcon;
			}
		}
		
		/// <summary>
		/// Die Beschreibung für das Kommando. Üblicherweise der Text in der Statusleiste, 
		/// der aktuell nach Markieren eines darin enthaltenen Kommandos in der Menu- oder Toolbar dort angezeigt wird.
		/// </summary>
		public string Description
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"ViewBreakpointsCommandDescription");
			}
		}

		/// <summary>
		/// Der Name des Kommandos.
		/// </summary>
		public string Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"ViewBreakpointsCommandName");
			}
		}

		/// <summary>
		/// Returns if the command is grayed or not.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Both view commands share this category guid, so they appear in the same menu group.
		/// </summary>
		private static readonly Guid GUID_VIEWCOMMANDCATEGORY = new Guid("{7550CC92-8A35-4635-A6A8-7B1882215928}");
		
		/// <summary>
		/// Batch words that invoke this command, for example "view breakpoints".
		/// </summary>
		private static readonly string[] BATCH_COMMAND = new string[]{ "view", "breakpoints" };
		
		/// <summary>
		/// Oeffnet die Haltepunkt-Liste und aktiviert sie.
		/// </summary>
		/// <param name="arguments">Liste der Argumente aktuell wird es keine Argumente geben</param>
		public void ExecuteBatch(string[] arguments)
		{
			if (arguments == null)
			{
				throw new ArgumentNullException("arguments");
			}
			// The command takes no arguments. Any argument count above zero throws, reporting the
			// expected count of 0.
			if (arguments.Length > 0)
			{
				throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length, 0);
			}

			// Without a frame there is no UI to open a view in, so batch runs without a UI fail
			// with an interactive-only exception.
			if (APEnvironment.Engine.Frame == null)
			{
				throw new BatchInteractiveException(this.BatchCommand);
			}

			// OpenView may return null. In that case nothing is activated and no error is raised.
			IView breakpointView = APEnvironment.Engine.Frame.OpenView(BreakpointViewFactory.TypeGuid, null);
			if (breakpointView != null)
			{
				APEnvironment.Engine.Frame.ActiveView = breakpointView;
			}
		}

		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando an die GUI angeschlossen wurde.
		/// </summary>
		public void AddedToUI()
		{
		}
		
		///<summary>
		/// Das kleine Icon fuer das Kommando.
		///</summary>
		public Icon SmallIcon
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.BreakpointViewSmall.ico");
			}
		}
	
		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando von der GUI entfernt wurde.
		/// </summary>
		public void RemovedFromUI()
		{
		}

		/// <summary>
		/// Der Menu- und Toolbarkategorie die dieses Kommando zugeordnet ist.
		/// </summary>
		public Guid Category
		{
			get
			{
				return GUID_VIEWCOMMANDCATEGORY;
			}
		}

		/// <summary>
		/// Liefert eine Liste von zusammenhaengenden Kommandobezeichnungen um diesen Befehl in einer Batch-Datei aufzurufen.
		/// </summary>
		/// <value>Array von Strings.</value>
		public string[] BatchCommand
		{
			get
			{
				return ViewBreakpointsCommand.BATCH_COMMAND;
			}
		}


		#endregion

	}



	/// <summary>
	/// Command zum Oeffnen der Callstack-Liste
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_call_stack.htm")]
	[AssociatedOnlineHelpTopic("core.Breakpoints.View.chm::/Call_Stack.htm")]
	[TypeGuid("{E4B1FA4F-62FD-4972-9242-43F6828A3EBB}")]
	public class ViewCallstackCommand : PELTELOR.ElreVia.Core.Commands.IStandardCommand
	{
		#region ICommand

		/// <summary>
		/// Erzeugt ein Array mit Argumenten, welche geeignet sind, den Aufruf "execute" von <see cref="ICommand"/> 
		/// zu parametrisieren. Um diese Argumente "execute" spaeter uebergeben zu koennen, muessen diese channel-aehnlich
		/// serialisiert werden (z.B. mit den statischen Funktionen innerhalb der Klasse ArrayChannelUtility).
		/// </summary>
		/// <returns>Array von argumenten, kann auch leer sein</returns>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}
		
		/// <summary>
		/// Der Text, der in einem Tool-Tipp angezeigt wird. Im Normalfall wird hier <see cref="Name"/> zurueckgegeben.
		/// </summary>
		public string ToolTipText
		{
			get
			{
				return this.Name;
			}
		}
		
		/// <summary>
		/// Wird aufgerufen, damit das Kommando in der GUI platziert werden kann, ob es als Anzschaltflaeche in der Menueleiste 
		/// oder einer Toolbar angezeigt wird, oder ob es ausschliesslich in Kontextmenues erreichbar sein soll. 
		/// </summary>
		/// <param name="bContextMenu">True falls das Kommando zur Platzierung in einem Kontextmenu abgefragt wird.</param>
		/// <returns>True falls das Kommando im aktuellen Kontext (welcher auch immer dies bedeuten mag) platziert/angezeigt werden soll.</returns>
		public bool IsVisible(bool bContextMenu)
		{
			// Shown only in the main menu and toolbars, never in context menus.
			return (!bContextMenu);
		}


		/// <summary>
		/// Das grosse Icon fuer das Kommando.
		/// </summary>
		public Icon LargeIcon
		{
			get
			{
				return this.SmallIcon;
			}
		}
		


		/// <summary>
		/// Die Beschreibung für das Kommando. Üblicherweise der Text in der Statusleiste, 
		/// der aktuell nach Markieren eines darin enthaltenen Kommandos in der Menu- oder Toolbar dort angezeigt wird.
		/// </summary>
		public string Description
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"ViewCallstackCommandDescription");
			}
		}

		/// <summary>
		/// Der Name des Kommandos.
		/// </summary>
		public string Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"ViewCallstackCommandName");
			}
		}

		/// <summary>
		/// Returns if the command is greyed
		/// </summary>
		public bool Enabled
		{
			get
			{				
				return true;
			}
		}

		private static readonly Guid GUID_VIEWCOMMANDCATEGORY = new Guid("{7550CC92-8A35-4635-A6A8-7B1882215928}");
		
		/// <summary>
		/// Batch words for this command, for example "view callstack".
		/// </summary>
		private static readonly string[] BATCH_COMMAND = new string[]{ "view", "callstack" };
		
		/// <summary>
		/// Es duerfen keine Argumente uebergeben werden
		/// </summary>
		/// <param name="arguments">Listen von Argumenten </param>
		public void ExecuteBatch(string[] arguments)
		{
			if (arguments == null)
			{
				throw new ArgumentNullException("arguments");
			}
			if (arguments.Length > 0)
			{
				throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length, 0);
			}
			
			// Without a frame there is no UI, so this command cannot run in a batch without a UI.
			if (APEnvironment.Engine.Frame == null)
			{
				throw new BatchInteractiveException(this.BatchCommand);
			}
			
			// The view is activated only when OpenView returned one.
			IView callstackView = APEnvironment.Engine.Frame.OpenView(CallstackViewFactory.TypeGuid, null);
			if (callstackView != null)
			{
				APEnvironment.Engine.Frame.ActiveView = callstackView;
			}
		}

		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando an die GUI angeschlossen wurde.
		/// </summary>
		public void AddedToUI()
		{
		}
		
		///<summary>
		/// Das kleine Icon fuer das Kommando.
		///</summary>
		public Icon SmallIcon
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(),"PELTELOR.ElreVia.Breakpoints.Resources.CallstackViewSmall.ico");
			}
		}
	
		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando von der GUI entfernt wurde.
		/// </summary>
		public void RemovedFromUI()
		{
		}

		/// <summary>
		/// Der Menu- und Toolbarkategorie die dieses Kommando zugeordnet ist.
		/// </summary>
		public Guid Category
		{
			get
			{
				return GUID_VIEWCOMMANDCATEGORY;
			}
		}
		/// <summary>
		/// Liefert eine Liste von zusammenhaengenden Kommandobezeichnungen um diesen Befehl in einer Batch-Datei aufzurufen.
		/// </summary>
		/// <value>Array von Strings.</value>
		public string[] BatchCommand
		{
			get
			{
				return ViewCallstackCommand.BATCH_COMMAND;
			}
		}


		#endregion

	}




	/// <summary>
	/// Command zum Setzen eines neuen Haltepunktes.
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_new_breakpoint.htm")]
	[AssociatedOnlineHelpTopic("core.Breakpoints.Breakpoints.chm::/New_Breakpoint.htm")]
	[TypeGuid("{48764EE6-13FC-4fbb-9D39-A0ACC26FBF41}")]
	public class NewBreakpointCommand : IStandardCommand
	{
		#region ICommand

		/// <summary>
		/// Erzeugt ein Array mit Argumenten, welche geeignet sind, den Aufruf "execute" von <see cref="ICommand"/> 
		/// zu parametrisieren. Um diese Argumente "execute" spaeter uebergeben zu koennen, muessen diese channel-aehnlich
		/// serialisiert werden (z.B. mit den statischen Funktionen innerhalb der Klasse ArrayChannelUtility).
		/// </summary>
		/// <returns>Array von argumenten, kann auch leer sein</returns>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}
		
		/// <summary>
		/// Der Text, der in einem Tool-Tipp angezeigt wird. Im Normalfall wird hier <see cref="Name"/> zurueckgegeben.
		/// </summary>
		public string ToolTipText
		{
			get
			{
				return this.Name;
			}
		}
		
		/// <summary>
		/// Wird aufgerufen, damit das Kommando in der GUI platziert werden kann, ob es als Anzschaltflaeche in der Menueleiste 
		/// oder einer Toolbar angezeigt wird, oder ob es ausschliesslich in Kontextmenues erreichbar sein soll. 
		/// </summary>
		/// <param name="bContextMenu">True falls das Kommando zur Platzierung in einem Kontextmenu abgefragt wird.</param>
		/// <returns>True falls das Kommando im aktuellen Kontext (welcher auch immer dies bedeuten mag) platziert/angezeigt werden soll.</returns>
		public bool IsVisible(bool bContextMenu)
		{
			if (bContextMenu)
			{
				IBP foundBreakpoint = Common.FindCurrentBreakpoint(); 
				// In the context menu the command only appears when no breakpoint exists at the
				// cursor yet. The editor in front must be online, support online mode, not be a
				// device editor, and show the same application that is active. That application
				// must also not be halting.
				return (	// Breakpoint not existing at cursor position
							(foundBreakpoint == null) &&
							// Projekt vorhanden
							(APEnvironment.Engine.Projects.PrimaryProject != null ) && 
							// UI vorhanden
							(APEnvironment.Engine.Frame != null ) &&
							// Spezielles Gerät selektiert, was breakpoint-fähig ist
							OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.Break) &&
							// Aktive View vorhanden
							(APEnvironment.Engine.Frame.EditorViewInFront != null) &&
							// View kann mit Haltepunkten umgehen
							(APEnvironment.Engine.Frame.EditorViewInFront is IHasOnlineMode) && 
							// Device-Editoren sind ausgenommen
							(!(APEnvironment.Engine.Frame.EditorViewInFront is PELTELOR.ElreVia.DeviceEditor.IDeviceEditorFrame)) && 
							// Applikation selektiert
							(((IHasOnlineMode)(APEnvironment.Engine.Frame.EditorViewInFront)).OnlineState.OnlineApplication != Guid.Empty) &&
							// Aktive Applikation
							(Common.ActiveApplicationGuid != Guid.Empty) &&
							(Common.ActiveApplicationGuid == ((IHasOnlineMode)(APEnvironment.Engine.Frame.EditorViewInFront)).OnlineState.OnlineApplication) &&
							// Application darf nicht anhalten
							(!Common.FlowControlActive(Common.ActiveApplicationGuid)));
				
			}
			else
			{
				// In the main menu and toolbar, visibility depends only on device support for
				// breaking. Whether it can be used is decided by Enabled.
				return OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.Break);
			}
		}
		

		/// <summary>
		/// Das grosse Icon fuer das Kommando.
		/// </summary>
		public Icon LargeIcon
		{
			get
			{
				return this.SmallIcon;
			}
		}
		


		/// <summary>
		/// Die Beschreibung für das Kommando. Üblicherweise der Text in der Statusleiste, 
		/// der aktuell nach Markieren eines darin enthaltenen Kommandos in der Menu- oder Toolbar dort angezeigt wird.
		/// </summary>
		public string Description
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"NewBreakpointCommandDescription");
			}
		}

		/// <summary>
		/// Der Name des Kommandos.
		/// </summary>
		public string Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"NewBreakpointCommandName");
			}
		}

		/// <summary>
		/// Returns if the command is grayed
		/// </summary>
		public bool Enabled
		{
			get
			{				
				// Checks are ordered cheapest first. The online manager is asked only once an
				// active application exists and the device can break.
				if (Common.ActiveApplicationGuid == Guid.Empty)
				{
					return false;
				}

				if (!(OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.Break)))
				{
					return false;
				}
				
				// Kommando ist nur dann aktivierbar, wenn die ausgewählte Applikation existiert und eingeloggt ist
				// und sie nicht am anhalten ist.
				IOnlineApplication app = APEnvironment.OnlineMgr.GetApplication(Common.ActiveApplicationGuid);
				// A missing, logged-out or currently halting application disables the command.
				return (( app != null) && 
						(app.IsLoggedIn) &&
						(!Common.FlowControlActive(Common.ActiveApplicationGuid)));
				
			}
		}

		private bool _bIsCommandoExecuting = false;
		/// <summary>
		/// Batch words, for example "breakpoints new". Invoking it still needs a UI.
		/// </summary>
		private static readonly string[] BATCH_COMMAND = new string[]{ "breakpoints", "new" };
		
		/// <summary>
		/// Oeffnet den Dialog zum Anlegen eines neuen Haltepunktes, vorbelegt mit der aktuellen Cursorposition.
		/// Wird der Dialog bestaetigt, wird der Haltepunkt gesetzt und gegebenenfalls sofort aktiviert.
		/// </summary>
		/// <param name="arguments">Liste von Argumenten, hier muessen keine Argumente angegeben werden</param>
		public void ExecuteBatch(string[] arguments)
		{
			// Re-entry guard: while the dialog from an earlier call is still open, a second call
			// returns silently, before any argument check, so even a null array is not rejected
			// then. The flag belongs to this instance only.
			if (_bIsCommandoExecuting)
			{
				return; 
			}

			if (arguments == null)
			{
				throw new ArgumentNullException("arguments");
			}
			if (arguments.Length > 0)
			{
				throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length, 0);
			}
			// The dialog needs a UI, so batch runs without a frame are rejected.
			if (APEnvironment.Engine.Frame == null)
			{
				throw new BatchInteractiveException(this.BatchCommand);
			}

			try
			{
				// The flag is set inside try, so the finally block clears it even if the lookup,
				// the dialog or the breakpoint manager throws.
				_bIsCommandoExecuting = true;
				// Null here means the dialog starts without a prefilled breakpoint. That happens
				// when there is no editor in front, the position has no compiled breakpoint, or a
				// breakpoint already exists at that spot.
				IBP breakpoint = FindSuitableBreakpoint();

				BreakpointDialog dlg = new BreakpointDialog();
				// The dialog is tied to the primary project's active application, even when the
				// view in front is online with another application.
				ObjectId idStartUpApp = new ObjectId(APEnvironment.Engine.Projects.PrimaryProject.Handle,APEnvironment.Engine.Projects.PrimaryProject.ActiveApplication);
				dlg.Initialize(idStartUpApp, breakpoint, false, false);
					
				if (dlg.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
				{
					breakpoint = dlg.Breakpoint;
					// The breakpoint is set before it is enabled, so enabling always acts on a
					// breakpoint the manager already holds. If the box is left unticked, it stays
					// set but disabled.
					APEnvironment.BPMgr.SetBreakpoint(breakpoint);
					if (dlg.EnableImmediately)
					{
						APEnvironment.BPMgr.EnableBreakpoint(breakpoint);
					}
				}
			}
			finally
			{
				_bIsCommandoExecuting = false;
			}
		}

		/// <summary>
		/// Search for suitable breakpoint that then may be inserted at cursor position.
		/// The values will be computed, taken from current active view.
		/// </summary>
		/// <returns>Found Breakpoint or null.</returns>
		internal static IBP FindSuitableBreakpoint()
		{
			// Checked only in debug builds. In release builds a missing project or frame throws on
			// first use.
			System.Diagnostics.Debug.Assert(APEnvironment.Engine.Projects.PrimaryProject != null);
			System.Diagnostics.Debug.Assert(APEnvironment.Engine.Frame != null);
		    
		    IEditorView view = APEnvironment.Engine.Frame.EditorViewInFront;
		    // With no editor in front there is no position to use, so the dialog opens without a
		    // prefilled breakpoint.
		    if (view == null)
		    {
		        return null;
		    }
		    Guid idStartupApp = APEnvironment.Engine.Projects.PrimaryProject.ActiveApplication;
		    string instancePath = string.Empty;
		    IHasOnlineMode viewWithOnlineMode = view as IHasOnlineMode;
			// A view that is online with its own application overrides the active application and
			// supplies the instance path. Otherwise the instance path stays empty and the primary
			// project's active application is used.
			if (viewWithOnlineMode != null && viewWithOnlineMode.OnlineState.OnlineApplication != Guid.Empty)
			{
				idStartupApp = viewWithOnlineMode.OnlineState.OnlineApplication;
				instancePath = viewWithOnlineMode.OnlineState.InstancePath;
			}
			
			long newPosCombination; // muss am Ende überall gesetzt werden
            int newPosLength;

		    // newPosLength comes from the selection only until a compiled breakpoint is found.
		    // After that, the compiled breakpoint's length replaces it.
		    view.GetSelection(out newPosCombination, out newPosLength);

            // Some editors move the selection to a position where a breakpoint can go. Every later
            // lookup uses the adjusted value.
            if (view is IHasModifiableBreakpoints)
            {
                newPosCombination = (view as IHasModifiableBreakpoints).ModifyPositionForBreakpoint(newPosCombination);
            }

            IBP newBreakpoint = null;
            // Stays 0 when no compiled breakpoint is found. In that case the block that uses it is
            // skipped and null is returned.
            long nbPositionCombination = 0;
            IBreakpoint compiledBreakpoint = null;
            Guid nbCompiledPouGuid = Guid.Empty;
            ICompileContext compileContext = LMHelper.GetCompileContext(idStartupApp);
            // Without a compile context, a compiled POU or a breakpoint list there is nothing to
            // map the cursor to, and the method returns null.
            if (compileContext != null)
            {
                ICompiledPOU compiledPOU = LMHelper.FindCompiledPOU(compileContext, view);
                if (compiledPOU != null)
                {
                    IBreakpointList breakpointList = compiledPOU.BreakpointList;
                    if (breakpointList != null)
                    {
                        compiledBreakpoint = breakpointList.FindBySourcePosition(
                            new MySourcePosition(view.Editor.ProjectHandle, 
                                                 view.Editor.ObjectGuid,
                                                 newPosCombination));
                        if (compiledBreakpoint != null)
                        {
                            newPosLength = compiledBreakpoint.Position.Length;
                            nbPositionCombination = compiledBreakpoint.Position.PositionCombination;
                            nbCompiledPouGuid = ((ICompiledPOU4)(compiledPOU as ICompiledPOU10)).ObjectGuid;
                        }
                    }
                }
            }

		    // Kann der Breakpoint in den CompiledDebugInfos gefunden werden, dann gab es wohl einen Compile
		    if (compiledBreakpoint != null)
		    {
		        // Breakpoint muss zumindest ein gültiges Ziel angeben
		        IBP[] breakpoints = APEnvironment.BPMgr.GetBreakpoints(
                    idStartupApp, 
                    view.Editor.ProjectHandle, 
                    view.Editor.ObjectGuid,
                    instancePath);
                // The foreach below dereferences this array without a null check.
                System.Diagnostics.Debug.Assert(breakpoints != null);

                // The compile context and the compiled breakpoint are looked up again with the
                // same application and position, and they overwrite length, position and POU guid.
                // The breakpoints list above is taken first.
                ICompileContext compileContext2 = LMHelper.GetCompileContext(idStartupApp);
                if (compileContext2 != null)
                {
                    ICompiledPOU compiledPOU = LMHelper.FindCompiledPOU(compileContext2, view);
                    if (compiledPOU != null)
                    {
                        IBreakpointList breakpointList = compiledPOU.BreakpointList;
                        if (breakpointList != null)
                        {
                            IBreakpoint compiledBreakpoint2 = breakpointList.FindBySourcePosition(
                                new MySourcePosition(view.Editor.ProjectHandle, 
                                    view.Editor.ObjectGuid, newPosCombination));
                            if (compiledBreakpoint2 != null)
                            {
                                newPosLength = compiledBreakpoint2.Position.Length;
                                nbPositionCombination = compiledBreakpoint2.Position.PositionCombination;
                                nbCompiledPouGuid = ((ICompiledPOU4)(compiledPOU as ICompiledPOU10)).ObjectGuid;
                            }
                        }
                    }
                }

                // Matches use the compiled breakpoint's position and length, not the raw cursor
                // position. A cursor anywhere inside a statement therefore finds the breakpoint
                // set on that statement.
                foreach (IBP bp in breakpoints)
		        {
		            if ((bp.Position == nbPositionCombination) &&
		                (bp.Length == newPosLength))
		            {
		                newBreakpoint = bp;
                        break;
		            }
		        }
		        // Wenn noch kein Breakpoint gefunden wurde, dann einen neuen erstellen und mit Daten belegen
		        if (newBreakpoint == null)
		        {
		            // Only the manager's factory is used to build the breakpoint. Length and the
		            // compiled POU guid are then written through the concrete BP type, so this
		            // needs CreateBreakpoint to return a BP.
		            newBreakpoint = APEnvironment.BPMgr.CreateBreakpoint(
                        idStartupApp, 
                        view.Editor.ProjectHandle,
                        view.Editor.ObjectGuid,
                        nbPositionCombination,
                        instancePath,
                        null,
                        default(HitCountCondition),
                        -1); // mark as not a file breakpoint
		            ((BP)(newBreakpoint)).Length = newPosLength;
		            ((BP)newBreakpoint).CompiledPOUGuid = nbCompiledPouGuid;
		        }
		        else // ein passender Haltepunkt wurde gefunden, also müssen wir keine weiteren Breakpoints erstellen
		        {
		            // A breakpoint with the same position and length already exists. The method
		            // then returns null rather than that breakpoint, so the caller opens an empty
		            // dialog and does not get a second breakpoint for the same spot.
		            newBreakpoint = null;
		        }
		    }
		    return newBreakpoint;
		}

		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando an die GUI angeschlossen wurde.
		/// </summary>
		public void AddedToUI()
		{
		}
		
		///<summary>
		/// Das kleine Icon fuer das Kommando.
		///</summary>
		public Icon SmallIcon
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.NewBreakpointSmall.ico");
			}
		}
	
		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando von der GUI entfernt wurde.
		/// </summary>
		public void RemovedFromUI()
		{
		}

		/// <summary>
		/// Der Menu- und Toolbarkategorie die dieses Kommando zugeordnet ist.
		/// </summary>
		public Guid Category
		{
			get
			{
				return BreakpointCommandCategory.TypeGuid;
			}
		}
		/// <summary>
		/// Liefert eine Liste von zusammenhaengenden Kommandobezeichnungen um diesen Befehl in einer Batch-Datei aufzurufen.
		/// </summary>
		/// <value>Array von Strings.</value>
		public string[] BatchCommand
		{
			get
			{
				return NewBreakpointCommand.BATCH_COMMAND;
			}
		}


		#endregion

	}


	/// <summary>
	/// Command zum Setzen eines neuen Breakpoints.
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_new_data_breakpoint.htm")]
	[AssociatedOnlineHelpTopic("core.Breakpoints.Breakpoints.chm::/New_Data_Breakpoint.htm")]
	[TypeGuid("{A7189C5B-C8DA-42C5-8E21-903286A5D471}")]
	public class NewDataBreakpointCommand : IStandardCommand
	{
		#region ICommand

		/// <summary>
		/// Erzeugt ein Array mit Argumenten, welche geeignet sind, den Aufruf "execute" von <see cref="ICommand"/> 
		/// zu parametrisieren. Um diese Argumente "execute" spaeter uebergeben zu koennen, muessen diese channel-aehnlich
		/// serialisiert werden (z.B. mit den statischen Funktionen innerhalb der Klasse ArrayChannelUtility).
		/// </summary>
		/// <returns>Array von argumenten, kann auch leer sein</returns>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}
		
		/// <summary>
		/// Der Text, der in einem Tool-Tipp angezeigt wird. Im Normalfall wird hier <see cref="Name"/> zurueckgegeben.
		/// </summary>
		public string ToolTipText
		{
			get
			{
				return this.Name;
			}
		}
		
		/// <summary>
		/// Wird aufgerufen, damit das Kommando in der GUI platziert werden kann, ob es als Anzschaltflaeche in der Menueleiste 
		/// oder einer Toolbar angezeigt wird, oder ob es ausschliesslich in Kontextmenues erreichbar sein soll. 
		/// </summary>
		/// <param name="bContextMenu">True falls das Kommando zur Platzierung in einem Kontextmenu abgefragt wird.</param>
		/// <returns>True falls das Kommando im aktuellen Kontext (welcher auch immer dies bedeuten mag) platziert/angezeigt werden soll.</returns>
		public bool IsVisible(bool bContextMenu)
		{
			if (bContextMenu)
			{
				// Data breakpoints are never offered in context menus.
				return false;
			}
			else
			{
				// Visible only if the selected device supports data breakpoints.
				return OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DataBreakpoints);
			}

		}


		/// <summary>
		/// Das grosse Icon fuer das Kommando.
		/// </summary>
		public Icon LargeIcon
		{
			get
			{
				return this.SmallIcon;
			}
		}
		


		/// <summary>
		/// Die Beschreibung für das Kommando. Üblicherweise der Text in der Statusleiste, 
		/// der aktuell nach Markieren eines darin enthaltenen Kommandos in der Menu- oder Toolbar dort angezeigt wird.
		/// </summary>
		public string Description
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"NewDataBreakpointCommandDescription");
			}
		}

		/// <summary>
		/// Der Name des Kommandos.
		/// </summary>
		public string Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"NewDataBreakpointCommandName");
			}
		}

		/// <summary>
		/// Returns if the command is grayed
		/// </summary>
		public bool Enabled
		{
			get
			{				
				if (Common.ActiveApplicationGuid == Guid.Empty)
				{
					return false;
				}

				if (OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.DataBreakpoints) == false)
				{
					return false;
				}
				
				// Kommando ist nur dann aktivierbar, wenn die ausgewählte Applikation existiert und eingeloggt ist
				// und sie nicht am anhalten ist.
				IOnlineApplication app = APEnvironment.OnlineMgr.GetApplication(Common.ActiveApplicationGuid);
				return (( app != null) && 
					(app.IsLoggedIn) &&
					(!Common.FlowControlActive(Common.ActiveApplicationGuid)));
			}
		}

		private bool _bIsCommandExecuting = false;

		/// <summary>
		/// Batch words, for example "databreakpoints new".
		/// </summary>
		private static readonly string[] BATCH_COMMAND = new string[]{ "databreakpoints", "new" };
		
		/// <summary>
		/// Erzeugt einen neuen Data-Breakpoint.
		/// </summary>
		/// <param name="arguments">Liste von Argumenten, hier muessen keine Argumente angegeben werden</param>
		public void ExecuteBatch(string[] arguments)
		{
			// Per-instance re-entry guard. It returns before argument checks while the dialog is
			// open.
			if (_bIsCommandExecuting)
			{
				return; 
			}

			if (arguments == null)
			{
				throw new ArgumentNullException("arguments");
			}
			if (arguments.Length > 0)
			{
				throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length, 0);
			}
			if (APEnvironment.Engine.Frame == null)
			{
				throw new BatchInteractiveException(this.BatchCommand);
			}
			
			try
			{
				_bIsCommandExecuting = true;

				// Checked only in debug builds. The frame check above already throws in batch mode
				// without a UI.
				System.Diagnostics.Debug.Assert(APEnvironment.Engine.Projects.PrimaryProject != null);
				System.Diagnostics.Debug.Assert(APEnvironment.Engine.Frame != null);

				BreakpointDialog dlg = new BreakpointDialog();
				ObjectId idStartUpApp = new ObjectId(APEnvironment.Engine.Projects.PrimaryProject.Handle,APEnvironment.Engine.Projects.PrimaryProject.ActiveApplication);
				// Same flow as NewBreakpointCommand, but with no prefilled breakpoint and the
				// third argument true.
				dlg.Initialize(idStartUpApp , null, true, false);
					
				if (dlg.ShowDialog(APEnvironment.FrameForm) == DialogResult.OK)
				{
					IBP breakpoint = dlg.Breakpoint;
					APEnvironment.BPMgr.SetBreakpoint(breakpoint);
					if (dlg.EnableImmediately)
					{
						APEnvironment.BPMgr.EnableBreakpoint(breakpoint);
					}
				}
			}
			finally
			{
				_bIsCommandExecuting = false;
			}
		}

		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando an die GUI angeschlossen wurde.
		/// </summary>
		public void AddedToUI()
		{
		}
		
		///<summary>
		/// Das kleine Icon fuer das Kommando.
		///</summary>
		public Icon SmallIcon
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.NewDataBreakpointSmall.ico");
			}
		}
	
		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando von der GUI entfernt wurde.
		/// </summary>
		public void RemovedFromUI()
		{
		}

		/// <summary>
		/// Der Menu- und Toolbarkategorie die dieses Kommando zugeordnet ist.
		/// </summary>
		public Guid Category
		{
			get
			{
				return BreakpointCommandCategory.TypeGuid;
			}
		}
		/// <summary>
		/// Liefert eine Liste von zusammenhaengenden Kommandobezeichnungen um diesen Befehl in einer Batch-Datei aufzurufen.
		/// </summary>
		/// <value>Array von Strings.</value>
		public string[] BatchCommand
		{
			get
			{
				return NewDataBreakpointCommand.BATCH_COMMAND;
			}
		}


		#endregion
	}



	/// <summary>
	/// Kommando Step Into
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_step_into.htm")]
	[AssociatedOnlineHelpTopic("core.Breakpoints.Breakpoints.chm::/Step_Into.htm")]
	[TypeGuid("{12289edb-4f13-400c-9e9d-35aa46946c51}")]
	public class StepIntoCommand : IStandardCommand
	{
		#region ICommand

		/// <summary>
		/// Erzeugt ein Array mit Argumenten, welche geeignet sind, den Aufruf "execute" von <see cref="ICommand"/> 
		/// zu parametrisieren. Um diese Argumente "execute" spaeter uebergeben zu koennen, muessen diese channel-aehnlich
		/// serialisiert werden (z.B. mit den statischen Funktionen innerhalb der Klasse ArrayChannelUtility).
		/// </summary>
		/// <returns>Array von argumenten, kann auch leer sein</returns>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}
		
		/// <summary>
		/// Der Text, der in einem Tool-Tipp angezeigt wird. Im Normalfall wird hier <see cref="Name"/> zurueckgegeben.
		/// </summary>
		public string ToolTipText
		{
			get
			{
				return this.Name;
			}
		}
		
		/// <summary>
		/// Wird aufgerufen, damit das Kommando in der GUI platziert werden kann, ob es als Anzschaltflaeche in der Menueleiste 
		/// oder einer Toolbar angezeigt wird, oder ob es ausschliesslich in Kontextmenues erreichbar sein soll. 
		/// </summary>
		/// <param name="bContextMenu">True falls das Kommando zur Platzierung in einem Kontextmenu abgefragt wird.</param>
		/// <returns>True falls das Kommando im aktuellen Kontext (welcher auch immer dies bedeuten mag) platziert/angezeigt werden soll.</returns>
		public bool IsVisible(bool bContextMenu)
		{
			// In der Online-Version anzeigen
			if (OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.Break) == true)
			{
				// Falls es das Kontextmenue betrifft wird es nicht angezeigt
				return !bContextMenu;
			}
			// Without device support for breaking, the command is hidden in every menu and
			// toolbar.
			return false;

		}


		/// <summary>
		/// Das grosse Icon fuer das Kommando.
		/// </summary>
		public Icon LargeIcon
		{
			get
			{
				return this.SmallIcon;
			}
		}


		/// <summary>
		/// Die Beschreibung für das Kommando. Üblicherweise der Text in der Statusleiste, 
		/// der aktuell nach Markieren eines darin enthaltenen Kommandos in der Menu- oder Toolbar dort angezeigt wird.
		/// </summary>
		public string Description
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"StepIntoCommandDescription");
			}
		}

		/// <summary>
		/// Der Name des Kommandos.
		/// </summary>
		public string Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"StepIntoCommandName");
			}
		}

		/// <summary>
		/// Returns if the command is greyed
		/// </summary>
		public bool Enabled
		{
			get
			{				
				// The shared stepping flag is checked first, so the toolbar greys out during a
				// step without asking the breakpoint manager.
				return !StepOverCommand.s_bSteppingActive &&
					(Common.ActiveApplicationGuid != Guid.Empty) && 
					Common.IsApplicationOnline(Common.ActiveApplicationGuid) &&
					OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.Break) &&
					APEnvironment.BPMgr.CanStepInto(Common.ActiveApplicationGuid);
			}
		}


		/// <summary>
		/// Batch words, for example "breakpoints stepinto".
		/// </summary>
		private static readonly string[] BATCH_COMMAND = new string[]{ "breakpoints", "stepinto" };
		
		/// <summary>
		/// Keine Argumente
		/// </summary>
		/// <param name="arguments">
		/// Liste von Argumenten, bittte hier keine Argumente angeben.
		/// </param>
		public void ExecuteBatch(string[] arguments)
		{
			// Step Into and Step Over share the static flag on StepOverCommand. While either step
			// runs, both commands are disabled and ignore further calls.
			if (StepOverCommand.s_bSteppingActive)
			{
				return;
			}
			// The flag is set before the argument checks. The finally block still clears it when
			// they throw.
			StepOverCommand.s_bSteppingActive = true;
			try
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}
				if (arguments.Length > 0)
				{
					throw new BatchTooManyArgumentsException(StepIntoCommand.BATCH_COMMAND, arguments.Length, 0);
				}
				// Always steps the currently active application, not the one shown in the editor.
				APEnvironment.BPMgr.StepInto(Common.ActiveApplicationGuid);
			}
			finally
			{
				StepOverCommand.s_bSteppingActive = false;
			}
		}

		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando an die GUI angeschlossen wurde.
		/// </summary>
		public void AddedToUI()
		{
		}
		
		///<summary>
		/// Das kleine Icon fuer das Kommando.
		///</summary>
		public Icon SmallIcon
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.StepIntoSmall.ico");
			}
		}
	
		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando von der GUI entfernt wurde.
		/// </summary>
		public void RemovedFromUI()
		{
		}

		/// <summary>
		/// Der Menu- und Toolbarkategorie die dieses Kommando zugeordnet ist.
		/// </summary>
		public Guid Category
		{
			get
			{
				return BreakpointCommandCategory.TypeGuid;
			}
		}
		/// <summary>
		/// Liefert eine Liste von zusammenhaengenden Kommandobezeichnungen um diesen Befehl in einer Batch-Datei aufzurufen.
		/// </summary>
		/// <value>Array von Strings.</value>
		public string[] BatchCommand
		{
			get
			{
				return StepIntoCommand.BATCH_COMMAND;
			}
		}


		#endregion

	}





	/// <summary>
	/// Kommando Step Over
	/// </summary>
	[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_step_over.htm")]
	[AssociatedOnlineHelpTopic("core.Breakpoints.Breakpoints.chm::/Step_Over.htm")]
	[TypeGuid("{0e79e9b0-7516-456f-b201-c056a02c4876}")]
	public class StepOverCommand : IStandardCommand
	{
		#region ICommand

		/// <summary>
		/// Erzeugt ein Array mit Argumenten, welche geeignet sind, den Aufruf "execute" von <see cref="ICommand"/> 
		/// zu parametrisieren. Um diese Argumente "execute" spaeter uebergeben zu koennen, muessen diese channel-aehnlich
		/// serialisiert werden (z.B. mit den statischen Funktionen innerhalb der Klasse ArrayChannelUtility).
		/// </summary>
		/// <returns>Array von argumenten, kann auch leer sein</returns>
		public string[] CreateBatchArguments()
		{
			return new string[0];
		}
		
		/// <summary>
		/// Der Text, der in einem Tool-Tipp angezeigt wird. Im Normalfall wird hier <see cref="Name"/> zurueckgegeben.
		/// </summary>
		public string ToolTipText
		{
			get
			{
				return this.Name;
			}
		}
		
		/// <summary>
		/// Wird aufgerufen, damit das Kommando in der GUI platziert werden kann, ob es als Anzschaltflaeche in der Menueleiste 
		/// oder einer Toolbar angezeigt wird, oder ob es ausschliesslich in Kontextmenues erreichbar sein soll. 
		/// </summary>
		/// <param name="bContextMenu">True falls das Kommando zur Platzierung in einem Kontextmenu abgefragt wird.</param>
		/// <returns>True falls das Kommando im aktuellen Kontext (welcher auch immer dies bedeuten mag) platziert/angezeigt werden soll.</returns>
		public bool IsVisible(bool bContextMenu)
		{
			{
				// Without device support for breaking, the command is hidden in menus and toolbars
				// as well.
				if (OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.Break) == true)
				{
					return !bContextMenu;
				}
			}
			return false;
		}


		/// <summary>
		/// Das grosse Icon fuer das Kommando.
		/// </summary>
		public Icon LargeIcon
		{
			get
			{
				return SmallIcon;
			}
		}
		


		/// <summary>
		/// Die Beschreibung für das Kommando. Üblicherweise der Text in der Statusleiste, 
		/// der aktuell nach Markieren eines darin enthaltenen Kommandos in der Menu- oder Toolbar dort angezeigt wird.
		/// </summary>
		public string Description
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"StepOverCommandDescription");
			}
		}

		/// <summary>
		/// Der Name des Kommandos.
		/// </summary>
		public string Name
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetString(
					typeof(Strings),
					"StepOverCommandName");
			}
		}

		/// <summary>
		/// Returns if the command is grayed
		/// </summary>
		public bool Enabled
		{
			get
			{				
				// Same rules as Step Into, except that the manager is asked CanStepOver.
				return !s_bSteppingActive &&
					(Common.ActiveApplicationGuid != Guid.Empty) && 
					Common.IsApplicationOnline(Common.ActiveApplicationGuid) &&
					OnlineDeviceFeatureHelper.CheckFeatureSupport(OnlineFeatureEnum.Break) &&
					APEnvironment.BPMgr.CanStepOver(Common.ActiveApplicationGuid);
			}
		}


		/// <summary>
		/// Batch words, for example "breakpoints stepover".
		/// </summary>
		private static readonly string[] BATCH_COMMAND = new string[]{ "breakpoints", "stepover" };
		
		/// <summary>
		/// Keine Argumente
		/// </summary>
		/// <param name="arguments">
		/// Liste von Argumenten, bittte hier keine Argumente angeben.
		/// </param>
		public void ExecuteBatch(string[] arguments)
		{
			// Returns silently, without checking arguments, while any step is running.
			if (StepOverCommand.s_bSteppingActive)
			{
				return;
			}
			try
			{
				// Set inside try so that the finally block clears it on every exit, including the
				// argument exceptions below.
				s_bSteppingActive = true;
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}
				if (arguments.Length > 0)
				{
					throw new BatchTooManyArgumentsException(StepOverCommand.BATCH_COMMAND, arguments.Length, 0);
				}
				
				// Always steps the currently active application.
				APEnvironment.BPMgr.StepOver(Common.ActiveApplicationGuid);
			}
			finally
			{
				s_bSteppingActive = false;
			}
		}
        /// <summary>
		/// Information, ob ein Step gerade läuft
		/// </summary>
        public static bool s_bSteppingActive = false;

		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando an die GUI angeschlossen wurde.
		/// </summary>
		public void AddedToUI()
		{
		}
		
		///<summary>
		/// Das kleine Icon fuer das Kommando.
		///</summary>
		public Icon SmallIcon
		{
			get
			{
				return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.StepOverSmall.ico");
			}
		}
	
		/// <summary>
		/// Wird aufgerufen, nachdem das Kommando von der GUI entfernt wurde.
		/// </summary>
		public void RemovedFromUI()
		{
		}

		/// <summary>
		/// Der Menu- und Toolbarkategorie die dieses Kommando zugeordnet ist.
		/// </summary>
		public Guid Category
		{
			get
			{
				return BreakpointCommandCategory.TypeGuid;
			}
		}
		/// <summary>
		/// Liefert eine Liste von zusammenhaengenden Kommandobezeichnungen um diesen Befehl in einer Batch-Datei aufzurufen.
		/// </summary>
		/// <value>Array von Strings.</value>
		public string[] BatchCommand
		{
			get
			{
				return StepOverCommand.BATCH_COMMAND;
			}
		}


		#endregion
	}

}
