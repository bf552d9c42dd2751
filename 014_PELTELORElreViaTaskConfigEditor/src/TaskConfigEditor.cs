/*
 * Hosts the task configuration editor as a tabbed user control: task groups, monitor, variable
 * usage, system events, root properties, and one tab per extension built from the environment's
 * extension factories. SetObject binds the editor to a project handle and object GUID. Reload and
 * the Show helpers then add or remove tabs according to the task configuration object, the target
 * task info, the compiler version and the online state. One cached meta object field is shared by
 * the read, modify and save methods. OnLoad subscribes to compile, login, logout, download and
 * device events that start or stop monitoring and refresh tabs, and OnHandleDestroyed removes
 * those handlers again.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Components;

using PELTELOR.ElreVia.Core.Printing;
using System.Linq;
using PELTELOR.ElreVia.TaskConfigEditor.SystemEvents;
using PELTELOR.ElreVia.TaskConfigEditor.TaskGroups;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
	
	[TypeGuidAttribute("{00384AE8-6578-417f-8DA6-A948331DB309}")]
	public class TaskConfigEditor 
        : System.Windows.Forms.UserControl
        , IEditor
        , IEditorView
        , IPrintable
        , IHasAssociatedOnlineHelpTopic
        , ITaskConfigEditor
	{
        /// <summary>
        /// Cached meta object for the bound task configuration. It may be a read copy or a
        /// modifiable copy. GetObjectToRead, GetObjectToModify, Save and Reload all replace or
        /// clear it, so a later read fetches the current state.
        /// </summary>
        private IMetaObject    _metaObject;

        /// <summary>
        /// Result of the last ShowSysEventWindow decision. It also decides whether the system
        /// events window takes part in StartMonitoring and StopMonitoring.
        /// </summary>
        private bool _bShowSysEventWindow;

	    /// <summary>
	    /// Result of the last ShowTaskGroupWindow decision. The login and logout handlers check it
	    /// before forwarding to the task groups window.
	    /// </summary>
	    private bool _bShowTaskGroupWindow;

		/// <summary>
		/// Guards StartMonitoring and StopMonitoring so each runs once per transition, even though
		/// OnLoad, login and download events may all request a start.
		/// </summary>
		private bool _bMonitoring;

		private IUndoManager _undoMgr;

        /// <summary>
        /// Online state passed to each extension's IsVisible check. The login and logout handlers
        /// update it, and Reload recomputes it.
        /// </summary>
        private bool _bOnline = false;

        private TaskRootWindow _rootWindow           = null;

        private SysEventsConfigWindow _syseventsWindow = null;

        private MonitorWindow _monitorWindow       = null;

        private VariableUsageWindow _variableUsageWindow = null;

        private TaskGroupsWindow _taskGroupsWindow    = null;

        /// <summary>
        /// Created once in the constructor, one per registered factory. Its entries match
        /// _extensionTabs index for index.
        /// </summary>
        private ITaskConfigEditorExtension[]  _extensions = null;

        private TabPage _rootTab                      = null;

        private TabPage _syseventsTab                 = null;

        private TabPage _monitorTab                   = null;

        private TabPage _variableUsageTab             = null;

        private TabPage _taskGroupsTab                = null;

        /// <summary>
        /// Tab pages for the extensions, in the same order as _extensions. The constructor fills
        /// them but does not add them to the tab control; ShowExtensions decides which ones appear.
        /// </summary>
        private TabPage[] _extensionTabs              = null;

        public bool Monitoring
        {
            get
            {
                return _bMonitoring;
            }
        }


        /// <summary>
        /// Stays -1 until SetObject binds the editor. Together with _objectGuid it forms the
        /// identity used by Equals and GetHashCode.
        /// </summary>
        private int _nProjectHandle = -1;

        private Guid _objectGuid = Guid.Empty;

        public static readonly long ID_INVALID = -1L;

        /// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.TabControl _tabControl;

        /// <summary>
        /// Filled from the task configuration object by SetObject, ShowSysEventWindow and Reload.
        /// The cast yields null when the target info does not implement version 10.
        /// </summary>
        private ITargetTaskInfo10 _targetTaskInfo;
        
        public TaskConfigEditor() 
		{
			InitializeComponent();

            
            // The windows and extension controls are all created here, once per editor, and are
            // kept even while their tabs are removed. The Show methods can therefore re-add the
            // same instances later.
            _undoMgr = APEnvironment.CreateUndoMgr();
            _rootWindow = new TaskRootWindow();
            _syseventsWindow = new SysEventsConfigWindow();
            _monitorWindow = new MonitorWindow();
            _variableUsageWindow = new VariableUsageWindow();
            _taskGroupsWindow = new TaskGroupsWindow();
            // Each factory receives this editor, so an extension can call back into it. The tab
            // captions are read from the extensions further down.
            _extensions = APEnvironment.TaskConfigEditorExtensionFactories
                .Select(factory => factory.Create(this)).ToArray()
                ;
            
            _rootWindow.Dock = DockStyle.Fill;
            _syseventsWindow.Dock = DockStyle.Fill;
            _monitorWindow.Dock = DockStyle.Fill;
            _variableUsageWindow.Dock = DockStyle.Fill;
            _taskGroupsWindow.Dock = DockStyle.Fill;
            foreach (ITaskConfigEditorExtension @extension in _extensions)
            {
                @extension.Control.Dock = DockStyle.Fill;
            }

            _rootTab = new TabPage(Resources.TabnameTaskConfigRoot);
            _syseventsTab = new TabPage(Resources.TabNameSysEvents);
            _monitorTab = new TabPage(Resources.TabNameMonitor);
            _variableUsageTab = new TabPage(Resources.TabVariableUsage);
            _taskGroupsTab = new TabPage(Resources.TabTaskGroups);
            _extensionTabs = _extensions.Select(@extension => new TabPage(@extension.Caption)).ToArray();
            
            _rootTab.Controls.Add(_rootWindow);
            _syseventsTab.Controls.Add(_syseventsWindow);
            _monitorTab.Controls.Add(_monitorWindow);
            _variableUsageTab.Controls.Add(_variableUsageWindow);
            _taskGroupsTab.Controls.Add(_taskGroupsWindow);
            for (int i = 0; i < _extensionTabs.Length; i++)
            {
                _extensionTabs[i].Controls.Add(_extensions[i].Control);
            }

            // Initial order is task groups, monitor, variable usage, system events, root.
            // ShowTaskGroupWindow and ShowSysEventWindow may later remove tabs, and they re-add
            // them at index 0 and at the end respectively.
            _tabControl.TabPages.Add(_taskGroupsTab);
            _tabControl.TabPages.Add(_monitorTab);
            _tabControl.TabPages.Add(_variableUsageTab);
            _tabControl.TabPages.Add(_syseventsTab);
            _tabControl.TabPages.Add(_rootTab);
            _tabControl.SelectedTab = _taskGroupsTab;
            // Hands both windows the tab control and their own page, so they can refer to where
            // they are shown.
            _syseventsWindow.SetOwningTabControlAndTagePage(_tabControl,_syseventsTab);
            _taskGroupsWindow.SetOwningTabControlAndTagePage(_tabControl, _taskGroupsTab);
		}


		internal IUndoManager UndoManager
		{
			get
			{
				return _undoMgr;
			}
		}


        public ITargetTaskInfo9 TargetTaskInfo
        {
            get 
            {
                return _targetTaskInfo;
            }
        }
		
        /// <summary>
        /// Two editors are equal when they are bound to the same project handle and object GUID,
        /// whatever their UI state. GetHashCode combines the same two values.
        /// </summary>
        public override bool Equals(object obj)
        {
            TaskConfigEditor ed = obj as TaskConfigEditor;

            return (ed != null) &&
                (_nProjectHandle == ed._nProjectHandle)
              &&
                (_objectGuid == ed._objectGuid)
              ;
        }

        public override int GetHashCode()
        {
            return _nProjectHandle.GetHashCode() ^ _objectGuid.GetHashCode();
        }

        public int ProjectHandle
        {
            get
            {
                return _nProjectHandle;
            }
        }


        public Guid ObjectGuid
        {
            get
            {
                return _objectGuid;
            }
        }


        /// <summary>
        /// Resets the cache before reading, so that GetTaskConfigObject fetches the newly bound
        /// object rather than one left over from an earlier binding. The task groups tab is
        /// evaluated before the system events tab.
        /// </summary>
        public void SetObject(int nProjectHandle, Guid objectGuid)
        {
            _nProjectHandle = nProjectHandle;
            _objectGuid     = objectGuid;
            _metaObject = null;
            
            ITaskConfigObject7 tcObject = this.GetTaskConfigObject(false) as ITaskConfigObject7;
             _targetTaskInfo = (tcObject.GetITargetTaskInfo() as ITargetTaskInfo10);

            _rootWindow.SetEditor(this);
            _monitorWindow.SetEditor(this);

            ShowTaskGroupWindow();
            ShowSysEventWindow();
 
        }

        /// <summary>
        /// The tab is shown only when the object uses task groups and the compiler version is at
        /// least 3.5.12.0. Re-inserting at index 0 puts it back in front, and removing a page that
        /// is absent is harmless.
        /// </summary>
        internal void ShowTaskGroupWindow()
        {
            ITaskConfigObject7 tcObject = this.GetTaskConfigObject(false) as ITaskConfigObject7;
            _bShowTaskGroupWindow = tcObject.UseTaskGroups && APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 12, 0);

            if (_bShowTaskGroupWindow)
            {
                _taskGroupsWindow.SetEditor(this);
                if (!_tabControl.TabPages.Contains(_taskGroupsTab))
                {
                    _tabControl.TabPages.Insert(0,_taskGroupsTab);
                }
            }
            else
            {
                _tabControl.TabPages.Remove(_taskGroupsTab);
            }
        }

        /// <summary>
        /// Complete init of the extension tabs, if they are visible
        /// </summary>
        internal void ShowExtensions()
        {
            for (int i = 0; i < _extensionTabs.Length; i++)
            {
                ShowExtension(_extensionTabs[i], _extensions[i]);
            }
        }

        /// <summary>
        /// A tab is added first and only then initialized; when Initialize returns false the page
        /// is taken out again. A tab that is already present is not re-initialized, so Initialize
        /// runs only on the change from hidden to visible.
        /// </summary>
        private void ShowExtension(TabPage tabPage, ITaskConfigEditorExtension extension)
        {
            ITaskConfigObject tcObject = this.GetTaskConfigObject(false);

            if(extension.IsVisible(_nProjectHandle, _objectGuid, tcObject, _bOnline))
            {
                if (!_tabControl.TabPages.Contains(tabPage))
                {
                    _tabControl.TabPages.Add(tabPage);
                    if (!extension.Initialize(_nProjectHandle, _objectGuid))
                    {
                        _tabControl.TabPages.Remove(tabPage);
                    }
                }
            }
            else 
            {
                if (_tabControl.TabPages.Contains(tabPage))
                {
                    _tabControl.TabPages.Remove(tabPage);
                }
            }
        }

        /// <summary>
        /// The tab is shown when either the object's own system event list or the target's
        /// supported list has at least one entry. It is appended at the end of the tab row when
        /// re-added.
        /// </summary>
        private void ShowSysEventWindow()
        {
            ITaskConfigObject7 tcObject = this.GetTaskConfigObject(false) as ITaskConfigObject7;
            _targetTaskInfo = (tcObject.GetITargetTaskInfo() as ITargetTaskInfo10);
            
            _bShowSysEventWindow = false;            
            if ((tcObject != null) && ((tcObject.SystemEventList.Count > 0) || (_targetTaskInfo.SystemEventList.Count>0)))
            {
                _bShowSysEventWindow = true;
            }

            if (_bShowSysEventWindow)
            {
                _syseventsWindow.SetEditor(this);
                if (!_tabControl.TabPages.Contains(_syseventsTab))
                {
                    _tabControl.TabPages.Add(_syseventsTab);
                }
            }
            else
            {
                _tabControl.TabPages.Remove(_syseventsTab);
            }
        }

		/// <summary>
		/// The cached object must not be a pending modifiable copy, which the assertion checks;
		/// dropping it forces GetObjectToRead to fetch fresh data. Extensions are refreshed after
		/// _bOnline is recomputed, because their visibility depends on it.
		/// </summary>
		public void Reload()
		{
            if (_metaObject != null)
            {
                Debug.Assert(!_metaObject.IsToModify);
                _metaObject = null;
            }

            GetObjectToRead();

            ITaskConfigObject7 tcObject = this.GetTaskConfigObject(false) as ITaskConfigObject7;
            _targetTaskInfo = (tcObject.GetITargetTaskInfo() as ITargetTaskInfo10);
            
            _rootWindow.SetEditor(this);
            _variableUsageWindow.SetEditor(this);
            _bOnline = Helper.IsOnline(tcObject);

            ShowExtensions();
            ShowSysEventWindow();
            ShowTaskGroupWindow();
		}

        public bool ExistsObject()
        {
            return APEnvironment.ObjectMgr.ExistsObject(_nProjectHandle, _objectGuid);
        }

		/// <summary>
		/// Fetches from the object manager only when the cache is empty. Otherwise it returns the
		/// cached instance, which may be the modifiable copy held since GetObjectToModify.
		/// </summary>
		public IMetaObject GetObjectToRead()
		{
			if (_metaObject == null)
			{
                _metaObject = APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, _objectGuid);
			}
			return _metaObject;
		}

		/// <summary>
		/// Reuses the cached object when the object manager reports it as modifiable. Otherwise it
		/// requests a modifiable copy and replaces the cache with it. Any exception, for example
		/// when the object cannot be opened for modification, yields null.
		/// </summary>
		public IMetaObject GetObjectToModify()
		{
			try
			{
                if ((_metaObject != null) && APEnvironment.ObjectMgr.IsObjectToModify(_metaObject))
                {
                    return _metaObject;
                }

                _metaObject = APEnvironment.ObjectMgr.GetObjectToModify(_nProjectHandle, _objectGuid);
                return _metaObject;
			}
			catch
			{
				return null;
			}        
		}

        public Guid ApplicationGuid
        {
            get
            {
                IMetaObject metaObj = GetObjectToRead();
                if (metaObj != null)
                {
                    return Helper.GetApplicationGuid(metaObj);
                }

                return System.Guid.Empty;
            }
        }


        public bool IsObjectToModify()
		{
            if ((_metaObject != null) && APEnvironment.ObjectMgr.IsObjectToModify(_metaObject))
            {
                return true;
            }
            return false;
        }
		
        /// <summary>
        /// Returns null when no meta object can be obtained. Otherwise it casts the payload to
        /// ITaskConfigObject, and the cast throws if the payload has another type.
        /// </summary>
        internal ITaskConfigObject GetTaskConfigObject(bool bToModify)
        {
            IMetaObject mo;

            if (bToModify)
            {
                mo = GetObjectToModify();
            }
            else
            {
                mo = GetObjectToRead();                
            }

            if (mo == null)
            {
                return null;
            }
            return (ITaskConfigObject)mo.Object;
		}

		/// <summary>
		/// Writes back only when the cache holds a modifiable object; a read copy is left
		/// untouched. Clearing the cache afterwards makes the next access fetch the stored state,
		/// and bCommit is passed through to the object manager.
		/// </summary>
		public void Save(bool bCommit)
		{
            if ((_metaObject != null) && APEnvironment.ObjectMgr.IsObjectToModify(_metaObject))
            {
                APEnvironment.ObjectMgr.SetObject(_metaObject, bCommit, this.Editor);
                _metaObject = null;
            }
        }

        public Control Control
        {
            get 
            { 
                return this;
            }
        }

        public Control[] Panes
        {
            get 
            { 
                return new Control[] {
				    _tabControl
			    };
            }
        }

        public string Caption
        {
            get 
            {
                // Prefers the node name from the project structure. When the node is not found it
                // falls back to the name on the object's meta stub.
                IPSNode node = APEnvironment.ObjectMgr.GetProjectStructure(_nProjectHandle).FindNode(_objectGuid, true);
                if (node != null)
                {
                    return node.GetName(true);
                }
                else
                {
                    return APEnvironment.ObjectMgr.GetMetaObjectStub(_nProjectHandle, _objectGuid).Name;
                }
            }
        }

        public string Description
        {
            get 
            {
                return APEnvironment.ObjectMgr.GetFullName(_nProjectHandle, _objectGuid);
            }
        }

        public Icon SmallIcon
        {
            get
            {
                return APEnvironment.Engine.ResourceManager
                    .GetIcon(this.GetType(), "PELTELOR.ElreVia.TaskConfigEditor.Resources.TaskConfigEditor.ico");
            }
        }

        public Icon LargeIcon
        {
            get
            {
                return APEnvironment.Engine.ResourceManager
                    .GetIcon(this.GetType(), "PELTELOR.ElreVia.TaskConfigEditor.Resources.TaskConfigEditorLarge.ico");            
            }
        }

        /// <summary>
        /// The task groups window is asked first and the system events window second.
        /// ExecuteStandardCommand uses the same order, so a command is run by exactly one window,
        /// the first that accepts it.
        /// </summary>
        public bool CanExecuteStandardCommand(Guid commandGuid)
		{
            if ((_taskGroupsWindow != null) && _taskGroupsWindow.CanExecuteStandardCommand(commandGuid))
            {
                return true;
            }
            if ((_syseventsWindow != null) && _syseventsWindow.CanExecuteStandardCommand(commandGuid))
            {
                return true;
            }
            return false;
		}

        public void ExecuteStandardCommand(Guid commandGuid)
		{
            if ((_taskGroupsWindow != null) && _taskGroupsWindow.CanExecuteStandardCommand(commandGuid))
            {
                _taskGroupsWindow.ExecuteStandardCommand(commandGuid);
            }
            else if ((_syseventsWindow != null) && _syseventsWindow.CanExecuteStandardCommand(commandGuid))
            {
                _syseventsWindow.ExecuteStandardCommand(commandGuid);
            }
        }

        public DockingPosition DefaultDockingPosition
        {
            get
            {
                return DockingPosition.Document;
            }
        }

        public DockingPosition PossibleDockingPositions
        {
            get
            {
                return DockingPosition.Document;
            }
        }

        public IEditor Editor
        {
            get
            {
                return this;
            }
        }

        public void Mark(long nPosition, int nLength, object tag)
        {
        }

        public void UnmarkAll(object tag)
        {
        }


        public void Select(long lPosition, int nLength)
        {

            // The low 16 bits of the position carry the PositionInfo kind and bits 16 to 31 carry
            // an index. For example, 0x00030005 gives kind 5 and index 3. Only the event kind uses
            // the index.
            PositionInfo puTaskConfig = (PositionInfo)((short)(lPosition & 0x0000ffff));

            short nIndex = (short) ((lPosition & 0xffff0000) >> 16);
            switch (puTaskConfig)
            {
                // Selection happens only while the system events tab is present, because selecting
                // a page that is not in the tab control would not show it.
                case PositionInfo.POS_TASKCFG_EVENT:
                    if (_syseventsWindow != null && _tabControl.TabPages.Contains(_syseventsTab))
                    {
                        _tabControl.SelectedTab = this._syseventsTab;
                        _syseventsWindow.SelectEvent(nIndex);
                    }
                    break;
                case PositionInfo.POS_TASKCFG_TASK:
                    if (_taskGroupsTab != null && _tabControl.TabPages.Contains(_taskGroupsTab))
                    {
                        _tabControl.SelectedTab = this._taskGroupsTab;
                    }
                    break;
                default:
                    break;
            }
        }

        public void GetSelection(out long lPosition, out int nLength)
        {
            lPosition = TaskConfigEditor.ID_INVALID;
            nLength = 0;
        }

        public int ComparePositions(long nPosition1, long nPosition2)
        {
            return 0;
        }
        #region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Monitoring starts at load time when the object is already online, using the parent
        /// object GUID as the application. Every handler added here is removed again in
        /// OnHandleDestroyed.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (APEnvironment.DeviceMgrOrNull != null)
            {
            APEnvironment.DeviceMgrOrNull.DeviceUpdated += OnDeviceUpdated;
            }

            ITaskConfigObject tcObj = GetTaskConfigObject(false);
            if (Helper.IsOnline(tcObj))
            {
                StartMonitoring(tcObj.MetaObject.ParentObjectGuid);
            }

            APEnvironment.LanguageModelMgr.AfterCompile += OnAfterCompile;
            APEnvironment.OnlineUIMgr.AfterLogin += OnAfterLogin;
            APEnvironment.OnlineUIMgr.AfterLogout += OnAfterLogout;
            APEnvironment.OnlineMgr.BeforeApplicationDownload += OnBeforeApplicationDownload;
            APEnvironment.OnlineMgr.AfterApplicationDownload += OnAfterApplicationDownload;
        }

        /// <summary>
        /// Unsubscribing from the environment's events keeps its managers from calling back into,
        /// and holding on to, a destroyed editor. Extension pages not currently in the tab control
        /// are disposed here, since the tab control does not own them; exceptions during that
        /// disposal are ignored.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            _monitorWindow.StopMonitoring();
            APEnvironment.LanguageModelMgr.AfterCompile -= OnAfterCompile;
            APEnvironment.OnlineUIMgr.AfterLogin -= OnAfterLogin;
            APEnvironment.OnlineUIMgr.AfterLogout -= OnAfterLogout;
            APEnvironment.OnlineMgr.BeforeApplicationDownload -= OnBeforeApplicationDownload;
            APEnvironment.OnlineMgr.AfterApplicationDownload -= OnAfterApplicationDownload;
            if (APEnvironment.DeviceMgrOrNull != null)
            {
                APEnvironment.DeviceMgrOrNull.DeviceUpdated -= OnDeviceUpdated;
            }

            foreach (TabPage tabPage in _extensionTabs)
            {
                try
                {
                    if (!this._tabControl.TabPages.Contains(tabPage))
                    {
                        tabPage.Dispose(); 
                    }
                }
                catch
                {
                }              
            }
            base.OnHandleDestroyed(e);
        }

        private void OnAfterCompile(object sender, CompileEventArgs e)
        {
            _variableUsageWindow.OnAfterCompile(e);
        }

        /// <summary>
        /// Ignores events without an application GUID. Monitoring starts only when the login is for
        /// this object's parent application, but extensions are refreshed for every login because
        /// _bOnline changed.
        /// </summary>
        private void OnAfterLogin(object sender, OnlineUIServicesEventArgs e)
        {
            if (e == null || e.OnlineApplicationGuid == Guid.Empty)
            {
                return;
            }
            _bOnline = true;
			IMetaObject mo = GetTaskConfigObject(false).MetaObject;
            if (mo.ParentObjectGuid == e.OnlineApplicationGuid)
            {
                StartMonitoring(e.OnlineApplicationGuid);
				
				if (_bShowTaskGroupWindow)
				{
					_taskGroupsWindow.DoAfterLogin();
				}
            }
            ShowExtensions();
        }

        /// <summary>
        /// Mirrors OnAfterLogin: it stops monitoring only for this object's parent application, and
        /// it always refreshes extensions for the new offline state.
        /// </summary>
        private void OnAfterLogout(object sender, OnlineUIServicesEventArgs e)
        {
            if (e == null || e.OnlineApplicationGuid == Guid.Empty)
            {
                return;
            }
            _bOnline = false;
			IMetaObject mo = GetTaskConfigObject(false).MetaObject;
            if (mo.ParentObjectGuid == e.OnlineApplicationGuid)
            {
                StopMonitoring();
				
				if (_bShowTaskGroupWindow)
				{
					_taskGroupsWindow.DoAfterLogout();
				}
			}
            ShowExtensions();
            
        }

        /// <summary>
        /// A download to the parent application stops monitoring first. OnAfterApplicationDownload
        /// starts it again once the download has finished and the object is still online.
        /// </summary>
        private void OnBeforeApplicationDownload(object sender, OnlineCancelEventArgs e)
        {
            ITaskConfigObject tcObj = GetTaskConfigObject(false);
            if (tcObj == null)
            {
                return;
            }

            if (tcObj.MetaObject.ParentObjectGuid == e.ObjectGuid)
			{
                if (Helper.IsOnline(tcObj))
                {
                    StopMonitoring();
                }
            }
        }

        private void OnAfterApplicationDownload(object sender, OnlineEventArgs e)
        {
            ITaskConfigObject tcObj = GetTaskConfigObject(false);
            if (tcObj == null)
            {
                return;
            }

            if (tcObj.MetaObject.ParentObjectGuid == e.GuidObject)
            {
                if (Helper.IsOnline(tcObj))
                {
                    StartMonitoring(tcObj.MetaObject.ParentObjectGuid);
                }
            }
        }

        /// <summary>
        /// The system events window is monitored only when its tab is shown, based on the decision
        /// last made by ShowSysEventWindow.
        /// </summary>
        public void StartMonitoring(Guid guidApplication)
        {
            if (_bMonitoring)
            {
                return;
            }

            _bMonitoring = true;

            _monitorWindow.StartMonitoring(guidApplication);
            if (_bShowSysEventWindow)
            {
                _syseventsWindow.StartMonitoring(guidApplication);
            }
        }

        /// <summary>
        /// After monitoring stops, the monitor window redraws its task list and the system events
        /// window is told that monitoring has ended. This happens even when that window was not
        /// being monitored.
        /// </summary>
        internal void StopMonitoring()
        {
            if (!_bMonitoring)
            {
                return;
            }

            _monitorWindow.StopMonitoring();
            _monitorWindow.ShowTasks();
            
            if (_bShowSysEventWindow)
            {
                _syseventsWindow.StopMonitoring();
            }
            _bMonitoring = false;
            _syseventsWindow.MonitoringStopped();
        }
        
        public bool IsOnline()
        {
            return Helper.IsOnline(GetTaskConfigObject(false));
        }

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskConfigEditor));
			this._tabControl = new System.Windows.Forms.TabControl();
			this.SuspendLayout();
			// 
			// _tabControl
			// 
			resources.ApplyResources(this._tabControl, "_tabControl");
			this._tabControl.Name = "_tabControl";
			this._tabControl.SelectedIndex = 0;
			// 
			// TaskConfigEditor
			// 
			this.Controls.Add(this._tabControl);
			this.Name = "TaskConfigEditor";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
        #endregion


        private ITaskConfigObject TCObject
        {
            get
            {
                return (ITaskConfigObject)GetObjectToRead().Object;
            }
        }

        /// <summary>
        /// Walks up the parent chain from the task configuration's parent through the meta stubs of
        /// the primary project. It reloads only when the updated device is one of the ancestors.
        /// For example, with parent application A under device D, an update for D misses at A,
        /// moves to A's parent D, matches, and triggers Reload. A missing stub or an empty GUID
        /// ends the walk without reloading.
        /// </summary>
        private void OnDeviceUpdated(object sender, DeviceEventArgs e)
        {
            IMetaObject metaObject = GetObjectToRead();
            if (metaObject == null)
            {
                return;
            }

            Guid guid = metaObject.ParentObjectGuid;
            bool bUpdateDevice = false;
            while (guid != Guid.Empty)
            {
                if (guid == e.ObjectGuid)
                {
                    bUpdateDevice = true;
                    break;
                }

                IMetaObjectStub metaObjectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(APEnvironment.Engine.Projects.PrimaryProject.Handle, guid);
                if (metaObjectStub == null)
                {
                    return;
                }

                guid = metaObjectStub.ParentObjectGuid;
            }

            if (bUpdateDevice)
            {
                Reload();
            }
        }

        public IPrintPainter CreatePrintPainter(long nPosition, int nLength)
        {
            return new TaskPrintPainter(this);
        }


        /// <summary>
        /// Produces a plain text printout. The lines are built once in the constructor and then
        /// handed out page by page through PrintPage.
        /// </summary>
        class TaskPrintPainter : PELTELOR.ElreVia.Core.Printing.IPrintPainter
        {
            private TaskConfigEditor _taskConfigEd;

            /// <summary>
            /// Index of the next line to print. It persists across PrintPage calls, so each page
            /// continues where the previous one stopped.
            /// </summary>
            private int _iCurrentLine = 0;

            private ArrayList _alLines = new ArrayList();

            public TaskPrintPainter(TaskConfigEditor taskConfigEd)
            {
                _taskConfigEd = taskConfigEd;
                _alLines = Dump();
            }

            /// <summary>
            /// Draws lines until the next one would pass the bottom of the page. It then returns
            /// true to ask for another page, or false once every line is printed. For example, on a
            /// page from 0 to 100 with 30-pixel lines, three lines fill 90 pixels and the fourth
            /// would reach 120, so it returns true with nConsumedHeight 90.
            /// </summary>
            public bool PrintPage(System.Drawing.Graphics g, System.Drawing.Rectangle pageRect, out int nConsumedHeight)
            {
                nConsumedHeight = 0;
                
                Font font = _taskConfigEd.Font;
                Brush blkBrush = new SolidBrush(Color.Black);
                int nPrintPos = pageRect.Top;

                while (_iCurrentLine < _alLines.Count)
                {
                    string sLine = _alLines[_iCurrentLine] as string;

                    Rectangle rect = new Rectangle(pageRect.X, nPrintPos, pageRect.Width, pageRect.Height - nConsumedHeight);
                    // The height is measured with word wrap at the page width, so a long line
                    // occupies several text rows.
                    int nLineHeight = g.MeasureString(sLine, font, pageRect.Width).ToSize().Height;

                    if (nPrintPos + nLineHeight > pageRect.Bottom)
                    {
                        return true;
                    }

                    g.DrawString(sLine, font, blkBrush, rect);

                    _iCurrentLine++;
                    nPrintPos += nLineHeight;
                    nConsumedHeight += nLineHeight;
                }
                return false;
            }

            /// <summary>
            /// Lists the target limits, one line per supported task kind. When the object
            /// implements ITaskConfigObject4 it appends a numbered list of system events with their
            /// active state and called function.
            /// </summary>
            private ArrayList Dump()
            {
                ITargetTaskInfo ti = (_taskConfigEd.GetTaskConfigObject(false) as ITaskConfigObject2).GetITargetTaskInfo();

                ArrayList alLines = new ArrayList();

                alLines.Add(string.Format(Helper.I18N("MaxNumOfTasks"), ti.MaxNumOfTasks));

                if (ti.SupportInterval)
                {
                    alLines.Add(string.Format(Helper.I18N("MaxNumOfCyclicTasks"), ti.MaxIntervalTasks));
                }

                if (ti.SupportFreewheeling)
                {
                    alLines.Add(string.Format(Helper.I18N("MaxNumOfFreewheelingTasks"), ti.MaxFreeTasks));
                }

                if (ti.SupportEvent)
                {
                    alLines.Add(string.Format(Helper.I18N("MaxNumOfEventTasks"), ti.MaxEventTasks));
                }

                if (ti.SupportExternal)
                {
                    alLines.Add(string.Format(Helper.I18N("MaxNumOfExternalEventTasks"), ti.MaxExternalEvents));
                }

                if (ti.SupportStatus)
                {

                    alLines.Add(string.Format(Helper.I18N("MaxNumOfStatusTasks"), ti.MaxStatusTasks));
                }

                ITaskConfigObject4 tco4 = _taskConfigEd.GetTaskConfigObject(false) as ITaskConfigObject4;
                if (tco4 != null)
                {
                    alLines.Add("\r\n\r\n");
                    alLines.Add(Helper.I18N("SystemEvents") + ":\r\n");

                    List<ISysEvent> syseventList = tco4.SystemEventList;
                    for (int i = 0; i < syseventList.Count; i++)
                    {
                        ISysEvent se = syseventList[i];

                        string sActive = Helper.I18N("lActive");
                        if (!se.Active)
                        {
                            // For an inactive event, the localized negation is prefixed to the
                            // localized active word.
                            sActive = sActive.Insert(0, Helper.I18N("not") + " ");
                        }

                        string sNr = (i + 1).ToString() + ". ";
                        alLines.Add(sNr + se.Eventname + " (" + se.Description + "), " + sActive + ": " + se.FunctionToCallName + "\r\n");
                    }
                }

                return alLines;
            }
        }

        public string GetOnlineHelpKeyword()
        {
            return null;
        }

        /// <summary>
        /// Chooses the help topic from the selected tab. The root tab and any extension tab fall
        /// back to the properties topic.
        /// </summary>
        public string GetOnlineHelpUrl()
        {
            TabPage selectedPage = _tabControl.SelectedTab;
            if (selectedPage.Equals(_taskGroupsTab))
            {
                return "elrevia.chm::/_fenvavel_obj_task_config_task_groups.htm";
            }
            else if (selectedPage.Equals(_syseventsTab))
            {
                return "elrevia.chm::/_fenvavel_obj_task_config_sys_event.htm";
            }
            else if (selectedPage.Equals(_monitorTab))
            {
                return "elrevia.chm::/_fenvavel_obj_task_config_monitor.htm";
            }
            else if (selectedPage.Equals(_variableUsageTab))
            {
                return "elrevia.chm::/_fenvavel_obj_task_config_variable_usage.htm";
            }
            else
            {
                return "elrevia.chm::/_fenvavel_obj_task_config_properties.htm";
            }
        }

        /// <summary>
        /// Formats target task info as localized text lines, adding a line only for supported
        /// features and meaningful values. A minimum cycle time of 0 is omitted, and so is a
        /// maximum cycle time or watchdog time equal to Int32.MaxValue. Newer target info versions
        /// contribute watchdog and multicore lines when the object implements them.
        /// </summary>
        public static LList<string> CollectTargetTaskInfoStrings(ITargetTaskInfo4 tti)
        {
            LList<string> strList = new LList<string>();

            string sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "MaxNumOfTasks"), tti.MaxNumOfTasks);
            strList.Add(sLine);

            if(tti.SupportInterval)
            {
                sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "MaxNumOfCyclicTasks"), tti.MaxIntervalTasks);
                strList.Add(sLine);

                uint uiCycleTime = tti.CycleTimeMin;
                if (uiCycleTime != 0)
                {
                    sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "MinCycleTime"), uiCycleTime);
                    strList.Add(sLine);
                }

                uiCycleTime = tti.CycleTimeMax;
                if (uiCycleTime != (uint)Int32.MaxValue)
                {
                    sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "MaxCycleTime"), uiCycleTime);
                    strList.Add(sLine);
                }
            }

            if (tti.SupportFreewheeling)
            {
                sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "MaxNumOfFreewheelingTasks"), tti.MaxFreeTasks);
                strList.Add(sLine);
            }

            if (tti.SupportEvent)
            {
                sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "MaxNumOfEventTasks"), tti.MaxEventTasks);
                strList.Add(sLine);
            }

            if (tti.SupportExternal)
            {
                sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "MaxNumOfExternalEventTasks"), tti.MaxExternalEvents);
                strList.Add(sLine);
            }

            if (tti.SupportStatus)
            {
                sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "MaxNumOfStatusTasks"), tti.MaxStatusTasks);
                strList.Add(sLine);
            }

            if (tti.SystemTick != string.Empty)
            {
                sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "SystemTick"), tti.SystemTick);
                strList.Add(sLine);
            }

            if (tti.SupportExtendedWatchdog)
            {
                ITargetTaskInfo7 tti7 = tti as ITargetTaskInfo7;
                if (tti7 != null)
                {
                    uint uiWatchDogTimeMax = tti7.WatchDogTimeMax;
                    if (uiWatchDogTimeMax != (uint)Int32.MaxValue)
                    {
                        sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "MaxWatchDogTime"), uiWatchDogTimeMax);
                        strList.Add(sLine);
                    }

                    // The sensitivity is clamped to Int32.MaxValue before the cast, so a larger
                    // value cannot wrap to a negative int. For example, 500 prints as 500, while
                    // any value at or above Int32.MaxValue clamps and produces no line.
                    int nWatchDogSensitivityMax = (int)Math.Min(tti7.MaxWatchDogSensitivity, Int32.MaxValue);
                    if (nWatchDogSensitivityMax != Int32.MaxValue)
                    {
                        sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "MaxWatchDogSensitivity"), nWatchDogSensitivityMax);
                        strList.Add(sLine);
                    }
                }
            }

            ITargetTaskInfo10 tti10 = tti as ITargetTaskInfo10;
            if (tti10 != null)
            {
                // The multicore flag is printed as the literal text TRUE or FALSE rather than in
                // localized form.
                sLine = string.Format(APEnvironment.Engine.ResourceManager.GetString(typeof(Resources), "MultiCore"), tti10.MultiCore ? "TRUE" : "FALSE");
                strList.Add(sLine);
            }

            return strList;
        }
	}
}
