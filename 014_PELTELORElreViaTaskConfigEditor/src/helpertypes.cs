/*
 * Drives the live text and icons that show task state while an application is online. TaskVariable
 * watches one task member and writes the formatted value into a list view cell, and TaskConstant
 * shows fixed text from a string provider that can be toggled, such as the cycle time in ms or µs.
 * TaskObjectOnlineStateObserver keeps one TaskObjectOnlineStateVariables per application guid, and
 * that class watches each task's wTaskStatus and refreshes the matching devices navigator node on
 * every change. TaskObjectIconDecorator then reads task states through the EventListener while
 * nodes render and appends a Run, Stop or HaltOnBreakpoint icon. StartMonitoring must come before
 * values or states appear, and StopMonitoring releases the watches.
 */
using System;
using System.Windows.Forms;
using System.Text;

using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
	internal sealed class NotApplicableStringRepresentationProvider : IStringRepresentationProvider
	{
		/// <summary>
		/// One shared instance; Toggle does nothing, so the text never changes.
		/// </summary>
		static internal IStringRepresentationProvider Instance { get; } = new NotApplicableStringRepresentationProvider();
		private NotApplicableStringRepresentationProvider()
		{
		}

		public string StringRepresentation { get { return Resources.ConfiguredCycleTimeNotApplicable; } }
		public void Toggle() { }
	}

	/// <summary>
	/// Uses the protected base constructor, which leaves the watch expression unset, so both
	/// monitoring methods are overridden and no watch is ever created for a constant.
	/// </summary>
	internal class TaskConstant : TaskVariable
	{
		private readonly IStringRepresentationProvider _stringRepresentationProvider;

		internal TaskConstant(ListViewItem.ListViewSubItem lvsi, IStringRepresentationProvider stringRepresentationProvider) : base(lvsi)
		{
			this._stringRepresentationProvider = stringRepresentationProvider;
		}

		internal IStringRepresentationProvider StringRepresentationProvider { get { return this._stringRepresentationProvider; } }

		/// <summary>
		/// Toggle comes first so that the cell shows the representation after the switch.
		/// </summary>
		internal void ToggleValue()
		{
			this._stringRepresentationProvider.Toggle();
			this._lvsi.Text = this._stringRepresentationProvider.StringRepresentation;
		}

		/// <summary>
		/// The application guid is ignored, because the text depends only on the provider.
		/// </summary>
		internal override void StartMonitoring(Guid guidApplication)
		{
			this._lvsi.Text = this._stringRepresentationProvider.StringRepresentation;
		}

		internal override void StopMonitoring()
		{
			this._lvsi.Text = string.Empty;
		}
	}

	internal class TaskVariable
	{
		private readonly string _stExpr;
		protected readonly ListViewItem.ListViewSubItem _lvsi;
		private TypeClass _tc;
		private readonly VarType _varType;
		private readonly bool _bJitter;

		/// <summary>
		/// The watch expression is "&lt;task member name&gt;.&lt;variable name&gt;", with the
		/// member name taken from the task language model service. bJitter enables the "-" display
		/// for a zero value.
		/// </summary>
		public TaskVariable(string stVarName, VarType varType, string stTaskName, ListViewItem.ListViewSubItem lvsi, bool bJitter=false)
		{
			this._stExpr = string.Format("{0}.{1}", APEnvironment.LMServiceProvider.TaskLMService.GetTaskMemberName(stTaskName), stVarName);
			this._varType = varType;
			this._lvsi = lvsi;
			this.OnlVarRef = null;
			this._tc = TypeClass.T_NONE;
			this._bJitter = bJitter;
		}

		protected TaskVariable(ListViewItem.ListViewSubItem lvsi)
		{
			this._lvsi = lvsi;
		}

		internal IOnlineVarRef OnlVarRef { get; private set; }

		internal virtual void StartMonitoring(Guid guidApplication)
		{
			// An empty application guid means nothing can be resolved, so no watch is created and
			// the cell is left unchanged.
			if (guidApplication == Guid.Empty)
			{
				return;
			}

			IVarRef varRef = APEnvironment.LanguageModelMgr.GetVarReference(guidApplication, this._stExpr);
			if (varRef != null && varRef.WatchExpression != null && varRef.WatchExpression.Type != null)
			{
				this._tc = varRef.WatchExpression.Type.Class;
				// TIME values are asked of the converter as DWORD, so the cell shows the plain
				// integer count rather than a TIME literal.
				if (this._tc == TypeClass.T_TIME)
				{
					this._tc = TypeClass.T_DWORD;
				}

				this.OnlVarRef = APEnvironment.OnlineMgr.CreateWatch(varRef);
				if (this.OnlVarRef != null)
				{
					this.OnlVarRef.Changed += new OnlineVarRefEventHandler(this.OnOnlineVarRefChanged);
					// Called once right away so the cell shows the current value without waiting
					// for the first change event.
					this.OnOnlineVarRefChanged(this.OnlVarRef);
				}
			}
		}

		internal virtual void StopMonitoring()
		{
			if (this.OnlVarRef != null)
			{
				this.OnlVarRef.Release();
				// Removing a newly created delegate works because delegates that share a target
				// and a method compare equal.
				this.OnlVarRef.Changed -= new OnlineVarRefEventHandler(this.OnOnlineVarRefChanged);
				this.OnlVarRef = null;
				// Resetting the type class lets the next StartMonitoring resolve it again from
				// scratch.
				this._tc = TypeClass.T_NONE;
			}
		}

		/// <summary>
		/// These texts are loaded once, when the type is first used, so the engine's resource
		/// manager must be available by then.
		/// </summary>
		private static readonly string TEXT_NOTCREATED = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TextNotCreated");
		private static readonly string TEXT_VALID = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TextValid");
		private static readonly string TEXT_ACTIVE = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TextActive");
		private static readonly string TEXT_SUSPENDED = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TextSuspended");
		private static readonly string TEXT_DELETED = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TextDeleted");
		private static readonly string TEXT_EXCEPTION = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TextException");
		private static readonly string TEXT_DONT_SCHEDULE = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TextDontSchedule");
		private static readonly string TEXT_TIMES_DISABLED = APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "TextMonitoringNotSupported");
		private static IConverterToIEC _converter = APEnvironment.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Decimal);
		/// <summary>
		/// One buffer is shared by all instances; GetStateString clears it at the start of each
		/// call.
		/// </summary>
		private static StringBuilder _sb = new StringBuilder();
		/// <summary>
		/// Uses the stored OnlVarRef rather than the argument. On a communication error the last
		/// text stays in place. A valid, non-empty value is formatted, and any other state clears
		/// the cell.
		/// </summary>
		private void OnOnlineVarRefChanged(IOnlineVarRef onlineVarRef)
		{
			if (this.OnlVarRef != null)
			{
				if (this.OnlVarRef.State != VarRefState.ComError)
				{
					if (this.OnlVarRef.State == VarRefState.Valid && this.OnlVarRef.RawValue.Length > 0)
					{
						if (this._varType == VarType.VT_STATE)
						{
							this._lvsi.Text = this.GetStateString(_converter.GetInteger(this.OnlVarRef.Value, this._tc));
						}
						else
						{
							// For jitter columns, a boxed int of 0 is shown as "-" instead of "0".
							if (this._bJitter && this.OnlVarRef.Value is int && ((int)this.OnlVarRef.Value) == 0)
							{
								this._lvsi.Text = "-";
							}
							else
							{
								this._lvsi.Text = _converter.GetInteger(this.OnlVarRef.Value, this._tc);
							}
						}																
					}
					else
					{
						this._lvsi.Text = string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// stValue must be the decimal text that GetInteger produced; uint.Parse throws on anything
		/// else. A value of 0 gives the not-created text. Otherwise each set flag adds its text in
		/// a fixed order, separated by ", ". For example, with TS_VALID and TS_SUSPENDED set, the
		/// result is the valid text, then ", ", then the suspended text.
		/// </summary>
		private string GetStateString(string stValue)
		{
			uint iState = uint.Parse(stValue);
			TaskVariable._sb.Length = 0;
			if (iState == 0)
				return TEXT_NOTCREATED;

			if ((iState & (uint)TaskStates.TS_VALID) == (uint)TaskStates.TS_VALID)
				TaskVariable._sb.Append(TEXT_VALID);

			if ((iState & (uint)TaskStates.TS_PROCESSING) == (uint)TaskStates.TS_PROCESSING)
			{
				if (TaskVariable._sb.Length != 0)
					TaskVariable._sb.Append(", ");
				TaskVariable._sb.Append(TEXT_ACTIVE);
			}

			if ((iState & (uint)TaskStates.TS_SUSPENDED) == (uint)TaskStates.TS_SUSPENDED)
			{
				if (TaskVariable._sb.Length != 0)
					TaskVariable._sb.Append(", ");
				TaskVariable._sb.Append(TEXT_SUSPENDED);
			}

			if ((iState & (uint)TaskStates.TS_DELETED) == (uint)TaskStates.TS_DELETED)
			{
				if (TaskVariable._sb.Length != 0)
					TaskVariable._sb.Append(", ");
				TaskVariable._sb.Append(TEXT_DELETED);
			}

			if ((iState & (uint)TaskStates.TS_EXCEPTION) == (uint)TaskStates.TS_EXCEPTION)
			{
				if (TaskVariable._sb.Length != 0)
					TaskVariable._sb.Append(", ");
				TaskVariable._sb.Append(TEXT_EXCEPTION);
			}

			if ((iState & (uint)TaskStates.TS_DONTSCHEDULE) == (uint)TaskStates.TS_DONTSCHEDULE)
			{
				if (TaskVariable._sb.Length != 0)
					TaskVariable._sb.Append(", ");
				TaskVariable._sb.Append(TEXT_DONT_SCHEDULE);
			}

			if ((iState & (uint)TaskStates.TS_MONITOR) == (uint)TaskStates.TS_MONITOR)
			{
				if (TaskVariable._sb.Length != 0)
					TaskVariable._sb.Append(", ");
				TaskVariable._sb.Append(TEXT_TIMES_DISABLED);
			}

			return TaskVariable._sb.ToString();
		}
	}

	internal sealed class CycleTimeStringRepresentationProvider : IStringRepresentationProvider
	{
		/// <summary>
		/// The cycle time is always stored in microseconds; only the display unit toggles.
		/// </summary>
		private readonly long _lCycleTimeMikroseconds;
		private bool _bDisplayMikroseconds;

		internal CycleTimeStringRepresentationProvider(long lCycleTimeMikroseconds, bool bDisplayMikroseconds)
		{
			this._lCycleTimeMikroseconds = lCycleTimeMikroseconds;
			this._bDisplayMikroseconds = bDisplayMikroseconds;
		}

		internal bool DisplayMikroseconds { get { return this._bDisplayMikroseconds; } }

		public string StringRepresentation
		{
			get
			{
				if (!this._bDisplayMikroseconds)
				{
					// Integer division truncates, so 2500 µs shows as "2 ms" in this mode and as
					// "2500 µs" in the other.
					return string.Format("{0} ms", this._lCycleTimeMikroseconds / 1000);
				}
				else
				{
					return string.Format("{0} µs", this._lCycleTimeMikroseconds); ;
				}
			}
		}

		public void Toggle()
		{
			this._bDisplayMikroseconds = !this._bDisplayMikroseconds;
		}
	}

  /// <summary>
  /// Holds the wTaskStatus watches for all tasks of one application. The watch array follows the
  /// order of the task list, and an entry is null where no watch could be created.
  /// </summary>
  internal sealed class TaskObjectOnlineStateVariables
  {
    internal TaskObjectOnlineStateVariables(Guid gdApplication)
    {
      this._gdApplication = gdApplication;
    }


    internal void StartMonitoring()
    {
      // The flag makes repeated calls no-ops. It is set even when no tasks are found, so a later
      // call does not retry until StopMonitoring clears it.
      if (this._bMonitoring) return;

      this._bMonitoring = true;

      var allTasks = GetAllTasks(this._gdApplication);
      if (allTasks != null)
      {
        this._onlVarRefsTaskStates = new IOnlineVarRef[allTasks.Count];
        for (int i = 0; i < allTasks.Count; ++i)
        {
          this._onlVarRefsTaskStates[i] = CreateTaskStatusOnlineVarRef(allTasks[i].Name, allTasks[i].ObjectGuid);
        }
      }
    }

    private IOnlineVarRef CreateTaskStatusOnlineVarRef(string taskName, Guid taskGuid)
    {
      IOnlineVarRef onlineVarRef = null;

      // Watches "<task member name>.wTaskStatus" in this instance's application.
      string stVarRef = string.Format("{0}.wTaskStatus", APEnvironment.LMServiceProvider.TaskLMService.GetTaskMemberName(taskName));
      var varRef = APEnvironment.LanguageModelMgr.GetVarReference(this._gdApplication, stVarRef);
      if (varRef != null && varRef.WatchExpression != null && varRef.WatchExpression.Type != null)
      {
        onlineVarRef = APEnvironment.OnlineMgr.CreateWatch(varRef);
        System.Diagnostics.Debug.Assert(onlineVarRef != null, "TaskObjectOnlineStateVariables.StartMonitoring: Unable to create IOnlineVarRef for " + stVarRef);

        if (onlineVarRef != null)
        {
          {
            var onlineVarRef2 = onlineVarRef as IOnlineVarRef2;
            if (onlineVarRef2 != null)
            {
              // The task guid is stored as the tag so that the change handler and GetTaskState can
              // map a watch back to its task. A watch that does not implement IOnlineVarRef2 gets
              // no tag and is never matched.
              onlineVarRef2.Tag = taskGuid;
            }
          }

          onlineVarRef.Changed += new OnlineVarRefEventHandler(this.OnOnlineVarRefChanged);
          // Fired once at once so the navigator node reflects the current status.
          this.OnOnlineVarRefChanged(onlineVarRef);
        }
      }

      return onlineVarRef;
    }

    internal void StopMonitoring()
    {
      if (!this._bMonitoring) return;

      if (this._onlVarRefsTaskStates != null)
      {
        for (int i = 0; i < this._onlVarRefsTaskStates.Length; ++i)
        {
          if (this._onlVarRefsTaskStates[i] != null)
          {
            this._onlVarRefsTaskStates[i].Release();
            this._onlVarRefsTaskStates[i].Changed -= new OnlineVarRefEventHandler(this.OnOnlineVarRefChanged);
            this._onlVarRefsTaskStates[i] = null;
          }
        }

        this._onlVarRefsTaskStates = null;
      }

      this._bMonitoring = false;
    }

    /// <summary>
    /// Uses the gdApp argument, not the stored application guid, to collect the tasks, and
    /// refreshes all of their nodes in one call. It does nothing when no devices navigator is open
    /// or the tasks cannot be found.
    /// </summary>
    internal void UpdateNagivator(Guid gdApp)
    {
      var control = this.FindDevicesNavigator();
      if (control != null)
      {
        var allTasks = this.GetAllTasks(gdApp);
        if (allTasks != null)
        {
          var guids = new System.Guid[allTasks.Count];

          for (int i = 0; i < allTasks.Count; ++i)
          {
            guids[i] = allTasks[i].ObjectGuid;
          }

          control.UpdateNodes(guids);
        }
      }
    }

    /// <summary>
    /// A linear search over the watches. It returns 0 when monitoring is off, when no watch is
    /// tagged with gdTask, or when that watch is not valid or has an empty raw value. Otherwise the
    /// watched value is converted to int and cast to TaskStates.
    /// </summary>
    internal TaskStates GetTaskState(Guid gdTask)
    {
      if (this._onlVarRefsTaskStates != null)
      {
        foreach (var onlVarRef in this._onlVarRefsTaskStates)
        {
          IOnlineVarRef2 onlineVarRef2 = onlVarRef as IOnlineVarRef2;
          if (onlineVarRef2 != null && onlineVarRef2.State == VarRefState.Valid && onlineVarRef2.RawValue.Length > 0)
          {
            var tag = onlineVarRef2.Tag;
            if (tag is Guid)
            {
              Guid g = (Guid)tag;
              if  (gdTask == g)
              {
                return (TaskStates)System.Convert.ToInt32(onlVarRef.Value);
              }
            }          
          }
        }
      }

      return 0;
    }

    /// <summary>
    /// Tasks are looked up only when exactly one task configuration exists for the application.
    /// Zero or several give null, and the callers then skip the task.
    /// </summary>
    private System.Collections.Generic.List<Core.Objects.IMetaObjectStub> GetAllTasks(Guid gdApplication)
    {
      System.Collections.Generic.List<Core.Objects.IMetaObjectStub> allTasks = null;
      var tasksConfig = APEnvironment.ObjectMgrUtilities.GetAllMetaObjectStubs(APEnvironment.Engine.Projects.PrimaryProject.Handle, typeof(TaskConfig.ITaskConfigObject), gdApplication);
      if (tasksConfig != null && tasksConfig.Count == 1)
      {
        // The tasks are searched under the guid of that single task configuration.
        allTasks = APEnvironment.ObjectMgrUtilities.GetAllMetaObjectStubs(APEnvironment.Engine.Projects.PrimaryProject.Handle, typeof(TaskConfig.ITaskObject), tasksConfig[0].ObjectGuid);
      }

      return allTasks;
    }

    private NavigatorControl.INavigatorControl FindDevicesNavigator()
    {
      // Frame may be null, in which case there are no views and null is returned.
      var views = APEnvironment.Engine.Frame?.GetViews();

      if (views != null)
      {
        foreach (var view in views)
        {
          var control = view as NavigatorControl.INavigatorControl;
          // Takes the first view that is a navigator for the devices structured view.
          if (control != null && control.StructuredViewGuid == Helper.GUID_SVDEVICES)
          {
            return control;
          }
        }
      }

      return null;
    }


    /// <summary>
    /// Refreshes only the node of the task whose status changed, identified by the guid tag.
    /// Watches without a Guid tag, or with no navigator open, cause no update.
    /// </summary>
    private void OnOnlineVarRefChanged(IOnlineVarRef onlineVarRef)
    {
      IOnlineVarRef2 onlineVarRef2 = onlineVarRef as IOnlineVarRef2;
      if (onlineVarRef2 != null)
      {
        var tag = onlineVarRef2.Tag;
        if (tag is Guid)
        {
          Guid g = (Guid)tag;
          Guid[] guids = new Guid[] { g };

          var control = this.FindDevicesNavigator();
          control?.UpdateNodes(guids);
        }
      }
    }


    private readonly Guid _gdApplication;
    private IOnlineVarRef[] _onlVarRefsTaskStates;
    private bool _bMonitoring;
  }

  /// <summary>
  /// Keeps one state-variable set per application guid. Entries are created on the first start and
  /// reused on later starts, and StopMonitoring stops them but does not remove them from the
  /// dictionary.
  /// </summary>
  internal sealed class TaskObjectOnlineStateObserver
  {
    internal void StartMonitoring(Guid guidApplication)
    {
      TaskObjectOnlineStateVariables tobsv;
      if (!this._taskObjectOnlineStateVariables.TryGetValue(guidApplication, out tobsv))
      {
        tobsv = new TaskObjectOnlineStateVariables(guidApplication);
        this._taskObjectOnlineStateVariables[guidApplication] = tobsv;
      }

      tobsv.StartMonitoring();
    }

    internal void StopMonitoring(Guid guidApplication)
    {
      // Stopping an application that was never started does nothing.
      if (this._taskObjectOnlineStateVariables.ContainsKey(guidApplication))
      {
        this._taskObjectOnlineStateVariables[guidApplication].StopMonitoring();
      }
    }

    internal void UpdateNagivator(Guid gdApp)
    {
      if (this._taskObjectOnlineStateVariables.ContainsKey(gdApp))
      {
        this._taskObjectOnlineStateVariables[gdApp].UpdateNagivator(gdApp);
      }
    }

    /// <summary>
    /// Returns 0 when the application has never been started here.
    /// </summary>
    internal TaskStates GetTaskState(Guid gdTask, Guid gdAppl)
    {
      TaskStates taskState = 0;
      TaskObjectOnlineStateVariables tobsv;
      if (this._taskObjectOnlineStateVariables.TryGetValue(gdAppl, out tobsv))
      {
        taskState = tobsv.GetTaskState(gdTask);
      }

      return taskState;
    }


    private readonly System.Collections.Generic.Dictionary<Guid, TaskObjectOnlineStateVariables> _taskObjectOnlineStateVariables = new System.Collections.Generic.Dictionary<Guid, TaskObjectOnlineStateVariables>();
  }

  /// <summary>
  /// Navigator extension that supplies only a rendering callback; the other callbacks return null,
  /// so they add no icon, filter or project rendering.
  /// </summary>
  [Core.Components.TypeGuid("{1F363BA7-6CF6-40DD-AC5D-3046B6108003}")]
  public class TaskObjectIconDecorator : NavigatorControl.INavigatorControlExtension3
  {
    public NavigatorControl.NavigatorProjectRenderingCallback GetProjectRenderingCallback(NavigatorControl.INavigatorControl control)
    {
      return null;
    }

    public NavigatorControl.NavigatorIconCallback GetAdditionalIconCallback(NavigatorControl.INavigatorControl control)
    {
      return null;
    }

    public NavigatorControl.NavigatorControlFilterCallback GetAdditionalFilterCallback(NavigatorControl.INavigatorControl control)
    {
      return null;
    }

    public NavigatorControl.NavigatorRenderingCallback GetAdditionalRenderingCallback(NavigatorControl.INavigatorControl control)
    {
      return new NavigatorControl.NavigatorRenderingCallback(this.RenderingCallback);
    }

    private void RenderingCallback(NavigatorControl.INavigatorControl control, Core.Objects.IMetaObjectStub metaObject, object data, ref string stText, ref System.Drawing.Color foreColor, ref System.Drawing.Color backColor, ref System.Drawing.FontStyle fontStyle, ref System.Drawing.Icon[] decoratingIcons)
    {
      // Only task objects get decorated; all other nodes pass through unchanged.
      if (typeof(TaskConfig.ITaskObject).IsAssignableFrom(metaObject.ObjectType))
      {
        this.RenderingCallback(metaObject, ref decoratingIcons);
      }
    }

    private void RenderingCallback(Core.Objects.IMetaObjectStub metaObject, ref System.Drawing.Icon[] decoratingIcons)
    {
      // No icon is added when there is no event listener or the owning application is not logged
      // in.
      EventListener eventListener = APEnvironment.EventListener;

      if (eventListener == null)
        return;

      Guid gdAppl = this.GetOwningApplication(metaObject);
      if (!eventListener.IsLoggedIn(gdAppl))
      {
        return;
      }

      Core.Online.ApplicationState appState = eventListener.GetOnlineApplicationState(gdAppl);
      // Halt counts as running for the icon, so only other application states give the Stop icon.
      bool run = appState == Core.Online.ApplicationState.Run || appState == Core.Online.ApplicationState.Halt;

      var states = eventListener.GetTaskState(metaObject.ObjectGuid, gdAppl);
      var icon = this.GetIconByName(this.GetIconName(run, states));

      if (icon != null)
      {
        if (decoratingIcons == null)
        {
          decoratingIcons = new System.Drawing.Icon[1];
        }
        else
        {
          // Existing decorations are kept, and the task icon goes last.
          Array.Resize(ref decoratingIcons, decoratingIcons.Length + 1);
        }
        decoratingIcons[decoratingIcons.Length - 1] = icon;
      }
    }

    private string GetIconName(bool bRun, TaskStates states)
    {
      // A set halt-on-breakpoint flag wins over the run state. For example, a halted application
      // whose task carries TS_HALT_ON_BP shows HaltOnBreakpoint rather than Run.
      if ((states & TaskStates.TS_HALT_ON_BP) == TaskStates.TS_HALT_ON_BP)
      {
        return "HaltOnBreakpoint";
      }

      if (bRun)
      {
        return "Run";
      }

      return "Stop";
    }

    private System.Drawing.Icon GetIconByName(string stIconName)
    {
      // The icon name becomes the embedded resource
      // "PELTELOR.ElreVia.TaskConfigEditor.Resources.<name>.ico".
      return APEnvironment.Engine.ResourceManager.GetIcon(typeof(TaskObjectIconDecorator), "PELTELOR.ElreVia.TaskConfigEditor.Resources." + stIconName + ".ico");
    }

    /// <summary>
    /// Searches from the task's parent for the nearest owning application object, and returns
    /// Guid.Empty when there is none.
    /// </summary>
    private Guid GetOwningApplication(Core.Objects.IMetaObjectStub mosTask)
    {
      var objectMgrUtilities = APEnvironment.ObjectMgrUtilities;
      var mosApplication = objectMgrUtilities.FindOwningObject(mosTask.ProjectHandle, mosTask.ParentObjectGuid, typeof(ApplicationObject.IApplicationObject));

      if (mosApplication == null)
      {
        return Guid.Empty;
      }

      return mosApplication.ObjectGuid;
    }
  }
}
