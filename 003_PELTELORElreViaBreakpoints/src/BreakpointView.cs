/*
 * A dockable WinForms view that lists the breakpoints of one application, chosen in a toolbar
 * combo box, and lets the user add, clear, enable, disable, edit and jump to them. OnLoad binds a
 * new BreakpointModel to the tree table view, subscribes to project, object, device and
 * simulation-mode events, and fills the combo box; OnHandleDestroyed detaches the same handlers. A
 * change in the combo selection is passed to the model, and the event handlers end in
 * UpdateControlStates, which recomputes the enabled toolbar items from the selection, the online
 * state and flow control. Toolbar actions call APEnvironment.BPMgr between BeginUpdate and
 * EndUpdate on the tree and show any exception message in a prompt.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TD.SandBar;

using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.ApplicationObject;

namespace PELTELOR.ElreVia.Breakpoints
{
  #region Documentation
  /// <summary>
  /// This view displays all breakpoints that are installed in the local debugger for the
  /// selected application.</summary>
  #endregion
  [TypeGuid("{5C32DB38-8BA4-4232-A6A2-1B3AA6090E96}")]
  [AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_dlg_breakpoint_properties.htm")]
  [AssociatedOnlineHelpTopic("core.Breakpoints.View.chm::/breakpoints_dialog.htm")]
  public partial class BreakpointView : System.Windows.Forms.UserControl, IView
  {    
    /// <summary>
    /// Only builds the controls; the model and all event subscriptions are set up in OnLoad, so
    /// _model stays null until the control loads.
    /// </summary>
    public BreakpointView()
    {
      InitializeComponent();
    }

    #region Loading / Unloading

    /// <summary>
    /// The model must exist before RefillApplications runs, because selecting the active
    /// application raises SelectedIndexChanged, whose handler calls _model.SetApplication; the
    /// handler is also attached before the refill so that first selection reaches the model.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // Create the tree view model.
      _model = new BreakpointModel(_treeTableView);
      _treeTableView.Model = _model;

      APEnvironment.Engine.Projects.PrimaryProjectSwitched += OnPrimaryProjectSwitched;
      // Only the primary project present at load time is hooked here; projects that become primary
      // later are hooked in OnPrimaryProjectSwitched.
      if (APEnvironment.Engine.Projects.PrimaryProject != null)
        APEnvironment.Engine.Projects.PrimaryProject.ActiveApplicationChanged += OnActiveApplicationChanged;
      APEnvironment.ObjectMgr.ObjectAdded += OnObjectAdded;
      APEnvironment.ObjectMgr.ObjectRemoved += OnObjectRemoved;
      APEnvironment.ObjectMgr.ObjectMoved += OnObjectMoved;
      APEnvironment.ObjectMgr.ObjectRenamed += OnObjectRenamed;
      APEnvironment.DeviceMgr.DeviceUpdated += OnDeviceUpdated;
      APEnvironment.LanguageModelMgr.AfterSimulationModeChanged += OnAfterSimulationModeChanged;
      _applicationComboBoxItem.ComboBox.SelectedIndexChanged += 
        new EventHandler(OnApplicationComboBoxItemSelectedIndexChanged);

      // Fill the application combo box.
      RefillApplications();
    }

    /// <summary>
    /// Removes every handler OnLoad added, so the global managers no longer call into this view.
    /// ActiveApplicationChanged is removed from the current primary project, which
    /// OnPrimaryProjectSwitched keeps in step with the subscription.
    /// </summary>
    protected override void OnHandleDestroyed(EventArgs e)
    {
      base.OnHandleDestroyed (e);

      APEnvironment.Engine.Projects.PrimaryProjectSwitched -= OnPrimaryProjectSwitched;
      if (APEnvironment.Engine.Projects.PrimaryProject != null)
        APEnvironment.Engine.Projects.PrimaryProject.ActiveApplicationChanged -= OnActiveApplicationChanged;
      APEnvironment.ObjectMgr.ObjectAdded -= OnObjectAdded;
      APEnvironment.ObjectMgr.ObjectRemoved -= OnObjectRemoved;
      APEnvironment.ObjectMgr.ObjectMoved -= OnObjectMoved;
      APEnvironment.ObjectMgr.ObjectRenamed -= OnObjectRenamed;
      APEnvironment.DeviceMgr.DeviceUpdated -= OnDeviceUpdated;
      APEnvironment.LanguageModelMgr.AfterSimulationModeChanged -= OnAfterSimulationModeChanged;
      // A newly built delegate can remove the earlier one because delegates compare equal by
      // target and method.
      _applicationComboBoxItem.ComboBox.SelectedIndexChanged -= 
        new EventHandler(OnApplicationComboBoxItemSelectedIndexChanged);
    }
    #endregion

    #region UI State + Properties

    /// <summary>
    /// Rebuilds the application list from scratch by scanning every object of the primary project
    /// and keeping those whose type implements IApplicationObject, then selects the project's
    /// active application. With no primary project the handle is -1, the list stays empty and
    /// UpdateControlStates still runs, which leaves New disabled.
    /// </summary>
    private void RefillApplications()
    {
      ObjectId activeApp = null;

      _applicationComboBoxItem.Items.Clear();

      int projectHnd = (APEnvironment.Engine.Projects.PrimaryProject != null ? 
        APEnvironment.Engine.Projects.PrimaryProject.Handle : -1);
      if (projectHnd >= 0)
      {
        try
        {
          // The wait cursor and BeginUpdate are restored in finally, so a failing object lookup
          // cannot leave the combo box frozen or the cursor stuck.
          Cursor = Cursors.WaitCursor;
          _applicationComboBoxItem.ComboBox.BeginUpdate();

          // Find all objects...
          Guid[] allObjects = APEnvironment.ObjectMgr.GetAllObjects(projectHnd);
          Debug.Assert(allObjects != null);
          foreach (Guid objGuid in allObjects)
          {
            IMetaObjectStub metaObject = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHnd, objGuid);
            Debug.Assert(metaObject != null);
            // ... and select those that are applications.
            if (typeof(IApplicationObject).IsAssignableFrom(metaObject.ObjectType))
            {
              ObjectId app = new ObjectId(projectHnd, objGuid);
              _applicationComboBoxItem.Items.Add(app);
              if (objGuid == APEnvironment.Engine.Projects.PrimaryProject.ActiveApplication)
                activeApp = app;
            }
          }
        }
        finally
        {
          _applicationComboBoxItem.ComboBox.EndUpdate();
          Cursor = Cursors.Default;
        }
      }

      // If no listed application matches the project's ActiveApplication, activeApp stays null and
      // nothing is selected.
      if (activeApp != null)
        _applicationComboBoxItem.ComboBox.SelectedItem = activeApp;
      
      UpdateControlStates();
    }

    /// <summary>
    /// Derives every toolbar state from the current selection. Example: two unlocked breakpoints
    /// selected, application logged in, no flow control: Clear and Enable/Disable are enabled,
    /// Properties and Go To Source are not, because they need exactly one. One locked breakpoint in
    /// the selection turns off every selection-based and all-breakpoint button.
    /// </summary>
    void UpdateControlStates()
    {
      bool applicationsDefined = (SelectedApplication != null);
      bool online = IsApplicationOnline(SelectedApplication);

      bool anySelected = SelectedBreakpoints.Length > 0;
      bool singleSelected = SelectedBreakpoints.Length == 1;
      bool any = AllBreakpoints.Length > 0;
      foreach (IBP bp in SelectedBreakpoints)
      {
        // Assumes every selected IBP is a BP; any other implementation makes this cast throw.
        if (((BP)bp).Locked)
        {
          singleSelected = false;
          anySelected = false;
          any = false;
        }
      }

      // The New button / menu depends on the application being selected + online, because the breakpoints are 
      // set at the attached controller.
      if (applicationsDefined)
      {
        // New only needs an online application object, while the enable buttons below need
        // IsApplicationOnline, which also requires IsLoggedIn.
        IOnlineApplication onlineApp = APEnvironment.OnlineMgr.GetApplication(SelectedApplication.ObjectGuid);
        if (onlineApp != null)
        {
          // With hardware breakpoint support the drop-down menu with both kinds replaces the plain
          // New button; otherwise the plain button is shown and is enabled only if ordinary
          // breakpoints are supported.
          if (APEnvironment.OnlineMgr.CheckOnlineApplicationFeatureSupport(OnlineFeatureEnum.HardwareBreakpoints, onlineApp))
          {
            ShowNewMenu();
            _dropDownMenuItemNew.Enabled = true;
          }
          else
          {
            ShowNewButton();
            _newButtonItem.Enabled = APEnvironment.OnlineMgr.CheckOnlineApplicationFeatureSupport(OnlineFeatureEnum.Breakpoints, onlineApp);
          }
        }
        else
        {
          // Here neither item is swapped, so whichever of the two is currently on the toolbar
          // stays visible, just disabled.
          _newButtonItem.Enabled = false;
          _dropDownMenuItemNew.Enabled = false;
        }
      }
      else
      {
        ShowNewButton();
        _newButtonItem.Enabled = false;
        _dropDownMenuItemNew.Enabled = false;
      }

      // Active flow control overrides the New logic above and also blocks toggling, editing and
      // jumping; Clear and Clear All ignore it.
      bool flowControlActive = (applicationsDefined && Common.FlowControlActive(SelectedApplication.ObjectGuid));
      if (flowControlActive)
      {
        _newButtonItem.Enabled = false;
        _dropDownMenuItemNew.Enabled = false;
      }


      _clearButtonItem.Enabled = anySelected;
      _enableDisableButtonItem.Enabled = anySelected && online && !flowControlActive;
      _propertiesButtonItem.Enabled = singleSelected && !flowControlActive;
      _gotoSourcePositionButtonItem.Enabled = singleSelected && !flowControlActive;
      _clearAllButtonItem.Enabled = any;
      _enableAllButtonItem.Enabled = any && online && !flowControlActive;
      _disableAllButtonItem.Enabled = any && online && !flowControlActive;
    }

    /// <summary>
    /// Both New items sit on the toolbar after InitializeComponent, so the first call of either
    /// method removes one. Index 2 is the slot after the label and the combo box at indices 0 and
    /// 1.
    /// </summary>
    private void ShowNewButton()
    {
      if (_toolBar.Items.Contains(_dropDownMenuItemNew))
        _toolBar.Items.Remove(_dropDownMenuItemNew);
      if (!_toolBar.Items.Contains(this._newButtonItem))
        _toolBar.Items.Insert(2, this._newButtonItem);
    }

    private void ShowNewMenu()
    {
      if (_toolBar.Items.Contains(_newButtonItem))
        _toolBar.Items.Remove(_newButtonItem);
      if (!_toolBar.Items.Contains(this._dropDownMenuItemNew))
        _toolBar.Items.Insert(2, this._dropDownMenuItemNew);
    }

    /// <summary>
    /// Null, an application with no online object, and one that is not logged in all count as
    /// offline.
    /// </summary>
    private bool IsApplicationOnline(ObjectId oid)
    {
      if (oid != null)
      {
        IOnlineApplication onlineApp = APEnvironment.OnlineMgr.GetApplication(oid.ObjectGuid);
        return (onlineApp != null && onlineApp.IsLoggedIn);
      }
      return false;
    }

    /// <summary>
    /// Returns null when nothing is selected; assigning null sets index -1 and so clears the
    /// selection.
    /// </summary>
    private ObjectId SelectedApplication
    {
      get { return (ObjectId)_applicationComboBoxItem.ComboBox.SelectedItem; }
      set
      {
        if (value == null)
          _applicationComboBoxItem.ComboBox.SelectedIndex = -1;
        else
          _applicationComboBoxItem.ComboBox.SelectedItem = value;
      }
    }

    /// <summary>
    /// Maps each selected view node back to its model node; the order follows SelectedNodes and
    /// every node is assumed to be a BreakpointNode. A new array is built on each read, and
    /// UpdateControlStates reads this several times.
    /// </summary>
    private IBP[] SelectedBreakpoints
    {
      get 
      {
        IBP[] retVal = new IBP[_treeTableView.SelectedNodes.Count];
        for (int i = 0; i < _treeTableView.SelectedNodes.Count; i++)
        {
          TreeTableViewNode tvn = _treeTableView.SelectedNodes[i];
          
          BreakpointNode bpn = (BreakpointNode) _treeTableView.GetModelNode(tvn);

          retVal[i] = bpn.BP;
        }
        return retVal;
      }
    }

    /// <summary>
    /// Deselects everything, then selects the node whose BP is the same reference. Only direct
    /// children of the sentinel are searched, so the model is treated as a flat list; a breakpoint
    /// not yet in the model leaves nothing selected.
    /// </summary>
    private void SelectBreakpoint(IBP bp)
    {
      _treeTableView.DeselectAll();

      if (bp != null)
      {
        for (int i = 0; i < _model.Sentinel.ChildCount; i++)
        {
          BreakpointNode bpn = (BreakpointNode) _model.Sentinel.GetChild(i);
          if (bpn.BP == bp)
          {
            TreeTableViewNode ttvn = _treeTableView.GetViewNode(bpn);
            Debug.Assert(ttvn != null);
            ttvn.Selected = true;
          }
        }
      }
    }

    /// <summary>
    /// Reflects only what the model currently holds, unlike the Clear All, Enable All and Disable
    /// All handlers, which ask BPMgr for the application's breakpoints.
    /// </summary>
    private IBP[] AllBreakpoints
    {
      get
      {
        IBP[] retVal = new IBP[_model.Sentinel.ChildCount];
        for (int i = 0; i < _model.Sentinel.ChildCount; i++)
        {
          BreakpointNode bpn = (BreakpointNode) _model.Sentinel.GetChild(i);
          retVal[i] = bpn.BP;
        }
        return retVal;
      }
    }

    #endregion

    #region Designer
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BreakpointView));
      this._toolBar = new TD.SandBar.ToolBar();
      this._applicationLabelItem = new TD.SandBar.LabelItem();
      this._applicationComboBoxItem = new TD.SandBar.ComboBoxItem();
      this._dropDownMenuItemNew = new TD.SandBar.DropDownMenuItem();
      this._menuButtonItemNewBreakpoint = new TD.SandBar.MenuButtonItem();
      this._menuButtonItemNewHWBreakpoint = new TD.SandBar.MenuButtonItem();
      this._newButtonItem = new TD.SandBar.ButtonItem();
      this._clearButtonItem = new TD.SandBar.ButtonItem();
      this._enableDisableButtonItem = new TD.SandBar.ButtonItem();
      this._propertiesButtonItem = new TD.SandBar.ButtonItem();
      this._gotoSourcePositionButtonItem = new TD.SandBar.ButtonItem();
      this._clearAllButtonItem = new TD.SandBar.ButtonItem();
      this._enableAllButtonItem = new TD.SandBar.ButtonItem();
      this._disableAllButtonItem = new TD.SandBar.ButtonItem();
      this._treeTableView = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
      this.SuspendLayout();
      // 
      // _toolBar
      // 
      this._toolBar.Guid = new System.Guid("be7b83de-f614-4900-aeda-4f13d308a31e");
      this._toolBar.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this._applicationLabelItem,
            this._applicationComboBoxItem,
            this._dropDownMenuItemNew,
            this._newButtonItem,
            this._clearButtonItem,
            this._enableDisableButtonItem,
            this._propertiesButtonItem,
            this._gotoSourcePositionButtonItem,
            this._clearAllButtonItem,
            this._enableAllButtonItem,
            this._disableAllButtonItem});
      resources.ApplyResources(this._toolBar, "_toolBar");
      this._toolBar.Name = "_toolBar";
      this._toolBar.Overflow = TD.SandBar.ToolBarOverflow.CancelOrHide;
      this._toolBar.Renderer = new TD.SandBar.WhidbeyRenderer();
      // 
      // _applicationLabelItem
      // 
      resources.ApplyResources(this._applicationLabelItem, "_applicationLabelItem");
      // 
      // _applicationComboBoxItem
      // 
      this._applicationComboBoxItem.ControlHeight = 21;
      this._applicationComboBoxItem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._applicationComboBoxItem.MinimumControlWidth = 200;
      this._applicationComboBoxItem.Stretch = true;
      // 
      // _dropDownMenuItemNew
      // 
      this._dropDownMenuItemNew.Icon = ((System.Drawing.Icon)(resources.GetObject("_dropDownMenuItemNew.Icon")));
      this._dropDownMenuItemNew.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this._menuButtonItemNewBreakpoint,
            this._menuButtonItemNewHWBreakpoint});
      resources.ApplyResources(this._dropDownMenuItemNew, "_dropDownMenuItemNew");
      // 
      // _menuButtonItemNewBreakpoint
      // 
      this._menuButtonItemNewBreakpoint.Icon = ((System.Drawing.Icon)(resources.GetObject("_menuButtonItemNewBreakpoint.Icon")));
      resources.ApplyResources(this._menuButtonItemNewBreakpoint, "_menuButtonItemNewBreakpoint");
      this._menuButtonItemNewBreakpoint.Activate += new System.EventHandler(this.OnMenuButtonItemNewBreakpoint_Activate);
      // 
      // _menuButtonItemNewHWBreakpoint
      // 
      this._menuButtonItemNewHWBreakpoint.Icon = ((System.Drawing.Icon)(resources.GetObject("_menuButtonItemNewHWBreakpoint.Icon")));
      resources.ApplyResources(this._menuButtonItemNewHWBreakpoint, "_menuButtonItemNewHWBreakpoint");
      this._menuButtonItemNewHWBreakpoint.Activate += new System.EventHandler(this.OnMeuButtonItemNewHWBreakpoint_Activate);
      // 
      // _newButtonItem
      // 
      this._newButtonItem.BeginGroup = true;
      this._newButtonItem.Icon = ((System.Drawing.Icon)(resources.GetObject("_newButtonItem.Icon")));
      resources.ApplyResources(this._newButtonItem, "_newButtonItem");
      this._newButtonItem.Activate += new System.EventHandler(this.OnNewButtonItemActivate);
      // 
      // _clearButtonItem
      // 
      this._clearButtonItem.Icon = ((System.Drawing.Icon)(resources.GetObject("_clearButtonItem.Icon")));
      resources.ApplyResources(this._clearButtonItem, "_clearButtonItem");
      this._clearButtonItem.Activate += new System.EventHandler(this.OnClearButtonItemActivate);
      // 
      // _enableDisableButtonItem
      // 
      this._enableDisableButtonItem.Icon = ((System.Drawing.Icon)(resources.GetObject("_enableDisableButtonItem.Icon")));
      resources.ApplyResources(this._enableDisableButtonItem, "_enableDisableButtonItem");
      this._enableDisableButtonItem.Activate += new System.EventHandler(this.OnEnableDisableButtonItemActivate);
      // 
      // _propertiesButtonItem
      // 
      this._propertiesButtonItem.BeginGroup = true;
      this._propertiesButtonItem.Icon = ((System.Drawing.Icon)(resources.GetObject("_propertiesButtonItem.Icon")));
      resources.ApplyResources(this._propertiesButtonItem, "_propertiesButtonItem");
      this._propertiesButtonItem.Activate += new System.EventHandler(this.OnPropertiesButtonItemActivate);
      // 
      // _gotoSourcePositionButtonItem
      // 
      this._gotoSourcePositionButtonItem.BeginGroup = true;
      this._gotoSourcePositionButtonItem.Icon = ((System.Drawing.Icon)(resources.GetObject("_gotoSourcePositionButtonItem.Icon")));
      resources.ApplyResources(this._gotoSourcePositionButtonItem, "_gotoSourcePositionButtonItem");
      this._gotoSourcePositionButtonItem.Activate += new System.EventHandler(this.OnGotoSourcePositionButtonItemActivate);
      // 
      // _clearAllButtonItem
      // 
      this._clearAllButtonItem.BeginGroup = true;
      this._clearAllButtonItem.Icon = ((System.Drawing.Icon)(resources.GetObject("_clearAllButtonItem.Icon")));
      resources.ApplyResources(this._clearAllButtonItem, "_clearAllButtonItem");
      this._clearAllButtonItem.Activate += new System.EventHandler(this.OnClearAllButtonItemActivate);
      // 
      // _enableAllButtonItem
      // 
      this._enableAllButtonItem.Icon = ((System.Drawing.Icon)(resources.GetObject("_enableAllButtonItem.Icon")));
      resources.ApplyResources(this._enableAllButtonItem, "_enableAllButtonItem");
      this._enableAllButtonItem.Activate += new System.EventHandler(this.OnEnableAllButtonItemActivate);
      // 
      // _disableAllButtonItem
      // 
      this._disableAllButtonItem.Icon = ((System.Drawing.Icon)(resources.GetObject("_disableAllButtonItem.Icon")));
      resources.ApplyResources(this._disableAllButtonItem, "_disableAllButtonItem");
      this._disableAllButtonItem.Activate += new System.EventHandler(this.OnDisableAllButtonItemActivate);
      // 
      // _treeTableView
      // 
      this._treeTableView.AllowColumnReorder = false;
      this._treeTableView.AutoRestoreSelection = false;
      this._treeTableView.BackColor = System.Drawing.SystemColors.Window;
      this._treeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      resources.ApplyResources(this._treeTableView, "_treeTableView");
      this._treeTableView.DoNotShrinkColumnsAutomatically = false;
      this._treeTableView.ForceFocusOnClick = false;
      this._treeTableView.GridLines = false;
      this._treeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this._treeTableView.HideSelection = false;
      this._treeTableView.ImmediateEdit = false;
      this._treeTableView.Indent = 20;
      this._treeTableView.KeepColumnWidthsAdjusted = true;
      this._treeTableView.Model = null;
      this._treeTableView.MultiSelect = true;
      this._treeTableView.Name = "_treeTableView";
      this._treeTableView.NoSearchStrings = false;
      this._treeTableView.OnlyWhenFocused = false;
      this._treeTableView.OpenEditOnDblClk = false;
      this._treeTableView.ReadOnly = false;
      this._treeTableView.Scrollable = true;
      this._treeTableView.ShowLines = false;
      this._treeTableView.ShowPlusMinus = false;
      this._treeTableView.ShowRootLines = false;
      this._treeTableView.ToggleOnDblClk = false;
      this._treeTableView.SelectionChanged += new System.EventHandler(this.OnTreeTableViewSelectionChanged);
      this._treeTableView.DoubleClick += new System.EventHandler(this.OnTreeTableViewDoubleClick);
      // 
      // BreakpointView
      // 
      this.Controls.Add(this._treeTableView);
      this.Controls.Add(this._toolBar);
      resources.ApplyResources(this, "$this");
      this.Name = "BreakpointView";
      this.ResumeLayout(false);

    }
    #endregion
    #endregion

    #region IView Members

    public bool CanExecuteStandardCommand(Guid commandGuid)
    {
      // Only the delete command is handled, and only while Clear is enabled; it maps to
      // Clear.
      return commandGuid == GUID_EDITDELETE && _clearButtonItem.Enabled;
    }

    /// <summary>
    /// Only the tree table view is exposed as a pane; the toolbar is not.
    /// </summary>
    public Control[] Panes
    {
      get
      {
        return new Control[]
          {
            _treeTableView
          };
      }
    }

    public Control Control
    {
      get
      {
        return this;
      }
    }

    /// <summary>
    /// Reuses the small icon, which is loaded from the resources again on every read.
    /// </summary>
    public Icon LargeIcon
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
        // Looked up from the Strings resources on each read, so the text follows the resource
        // manager's current lookup.
        return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "BreakpointViewDescription");
      }
    }

    public string Caption
    {
      get
      {
        return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "BreakpointViewCaption");
      }
    }

    public DockingPosition DefaultDockingPosition
    {
      get
      {
        return DockingPosition.Bottom;
      }
    }

    /// <summary>
    /// Does not check _clearButtonItem.Enabled itself; that check sits in
    /// CanExecuteStandardCommand.
    /// </summary>
    public void ExecuteStandardCommand(Guid commandGuid)
    {
      if (commandGuid == GUID_EDITDELETE)
      {
        Clear();
      }
    }

    public Icon SmallIcon
    {
      get
      {
        return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(),
          "PELTELOR.ElreVia.Breakpoints.Resources.BreakpointViewSmall.ico");
      }
    }

    public DockingPosition PossibleDockingPositions
    {
      get
      {
        // Flags combine: the view may dock top or bottom or float, with bottom as the default
        // above.
        return DockingPosition.Top | DockingPosition.Bottom | DockingPosition.Floating;
      }
    }
    #endregion

    #region Implementation of Breakpoint Handling

    /// <summary>
    /// Clears each selected breakpoint through BPMgr. The selection is taken as an array before the
    /// loop, so changes in the tree while clearing do not alter the list. The first exception stops
    /// the loop, leaving later breakpoints in place, and its message is shown; EndUpdate always
    /// runs.
    /// </summary>
    private void Clear()
    {
      try
      {
        _treeTableView.BeginUpdate();
        IBP[] breakpoints = SelectedBreakpoints;
        foreach (IBP bp in breakpoints)
        {
          APEnvironment.BPMgr.ClearBreakpoint(bp);
        }
      }
      catch (Exception ex)
      {
        APEnvironment.Engine.MessageService.Prompt(ex.Message, PromptChoice.OK, PromptResult.OK);
      }
      finally
      {
        _treeTableView.EndUpdate();
      }
    }
    #endregion
    #region BreakpointManager Events
    
    #region Primary Project Events

    /// <summary>
    /// Feature support is updated first so that UpdateControlStates, reached through
    /// RefillApplications, sees the new project's features. The old breakpoints are dropped from
    /// the model before the list is rebuilt, and the ActiveApplicationChanged subscription then
    /// moves from the old project to the new one.
    /// </summary>
    void OnPrimaryProjectSwitched(IProject oldProject, IProject newProject)
    {
      APEnvironment.OnlineMgr.UpdateFeatureSupport(oldProject, newProject);

      // Remove the breakpoints of the old primary project.
      _model.Clear();

      // Reset the applications.
      RefillApplications();

      if (oldProject != null)
        oldProject.ActiveApplicationChanged -= OnActiveApplicationChanged;

      if (newProject != null)
        newProject.ActiveApplicationChanged += OnActiveApplicationChanged;
    }    
    #endregion

    #region Object Manager Events

    /// <summary>
    /// Objects of any project other than the primary one are ignored. A new application is appended
    /// at the end of the list, not sorted, and the selection does not change.
    /// </summary>
    void OnObjectAdded(object sender, ObjectEventArgs e)
    {
      if (e == null)
        throw new ArgumentNullException("e");

      // Ignore system project
      if (APEnvironment.Engine.Projects.PrimaryProject != null &&
          APEnvironment.Engine.Projects.PrimaryProject.Handle == e.ProjectHandle)
      {
        // See whether this was an application.
        IMetaObjectStub metaObject = APEnvironment.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
        Debug.Assert(metaObject != null);
        if (typeof(IApplicationObject).IsAssignableFrom(metaObject.ObjectType))
        {
          // Perhaps we could find the right position, but I guess it still works without finding the right one.
          _applicationComboBoxItem.Items.Add(new ObjectId(e.ProjectHandle, e.ObjectGuid));
        }
      }
    }

    /// <summary>
    /// IndexOf matches through ObjectId.Equals on a freshly built instance; -1 means the removed
    /// object was not in the list.
    /// </summary>
    void OnObjectRemoved(object sender, ObjectRemovedEventArgs e)
    {
      if (e == null)
        throw new ArgumentNullException("e");

      // Ignore system project
      if (APEnvironment.Engine.Projects.PrimaryProject != null &&
          APEnvironment.Engine.Projects.PrimaryProject.Handle == e.MetaObject.ProjectHandle)
      {
        int pos = _applicationComboBoxItem.Items.IndexOf(new ObjectId(e.MetaObject.ProjectHandle, e.MetaObject.ObjectGuid));
        
        // Was it really an application???
        if (pos >= 0)
        {
          // See whether we have to change the selection.
          bool selectionChange = (pos == _applicationComboBoxItem.ComboBox.SelectedIndex);

          // Example: three items with index 2 selected and removed gives Math.Min(2, 1) = 1, so
          // the new last item is selected; removing the only item gives Math.Min(0, -1) = -1,
          // which clears the selection.
          _applicationComboBoxItem.Items.RemoveAt(pos);

          // If the selected application was removed, select the new item at this position.
          if (selectionChange)
            _applicationComboBoxItem.ComboBox.SelectedIndex = Math.Min(
              pos, _applicationComboBoxItem.Items.Count - 1);
        }
      }
    }

    /// <summary>
    /// A move rebuilds the list, which selects the project's active application, so the previous
    /// selection is captured first and restored afterwards.
    /// </summary>
    void OnObjectMoved(object sender, ObjectMovedEventArgs e)
    {
      if (e == null)
        throw new ArgumentNullException("e");

      // Ignore system project
      if (APEnvironment.Engine.Projects.PrimaryProject != null &&
          APEnvironment.Engine.Projects.PrimaryProject.Handle == e.ProjectHandle)
      {
        ObjectId selectedApplication = SelectedApplication;
        
        RefillApplications();
        
        SelectedApplication = selectedApplication;
      }
    }
    
    /// <summary>
    /// The list is rebuilt so the combo box shows the new name, and the previous selection is
    /// restored just as after a move.
    /// </summary>
    void OnObjectRenamed(object sender, ObjectRenamedEventArgs e)
    {
      if (e == null)
        throw new ArgumentNullException("e");

      // Ignore system project
      if (APEnvironment.Engine.Projects.PrimaryProject != null &&
          APEnvironment.Engine.Projects.PrimaryProject.Handle == e.ProjectHandle)
      {
        ObjectId selectedApplication = SelectedApplication;
        
        RefillApplications();
        
        SelectedApplication = selectedApplication;
      }
    }

    #endregion

    #region Primary Project Events

    /// <summary>
    /// Follows the project's active application; the selection change then updates the model
    /// through the combo box handler.
    /// </summary>
    void OnActiveApplicationChanged(IProject project)
    {
      if (project == null)
        throw new ArgumentNullException("project");

      // Take over the application, if it changes in the project.
      SelectedApplication = new ObjectId(project.Handle, project.ActiveApplication);
    }

    #endregion

    /// <summary>
    /// Switching simulation mode can change online and feature state, so the toolbar is recomputed.
    /// </summary>
    public void OnAfterSimulationModeChanged(Object sender, SimulationModeArgs e)
    {
      UpdateControlStates();
    }

    private void OnDeviceUpdated(object sender, DeviceEventArgs e)
    {
      UpdateControlStates();
    }

    #endregion
    #region Control Event Handlers

    /// <summary>
    /// The model switches to the chosen application, which is null when the selection was cleared.
    /// </summary>
    private void OnApplicationComboBoxItemSelectedIndexChanged(object sender, EventArgs e)
    {
      _model.SetApplication(SelectedApplication);
      UpdateControlStates();
    }

    private void OnTreeTableViewSelectionChanged(object sender, EventArgs e)
    {
      UpdateControlStates();
    }

    #region Breakpoint Management

    private void OnNewButtonItemActivate(object sender, EventArgs e)
    {
      NewBreakpoint(false);
    }

    /// <summary>
    /// Called with true from the menu item for hardware breakpoints and with false from the plain
    /// New button and the ordinary menu item. Only the false case starts the dialog from
    /// FindSuitableBreakpoint; the last Initialize argument is false here and true in
    /// OnPropertiesButtonItemActivate.
    /// </summary>
    private void NewBreakpoint(bool bDataBreakpoint)
    {
      IBP defaultBP = null;

      if (!bDataBreakpoint)
      {
        defaultBP = NewBreakpointCommand.FindSuitableBreakpoint();
      }

      BreakpointDialog dialog = new BreakpointDialog();
      dialog.Initialize(SelectedApplication, defaultBP, bDataBreakpoint, false);
      if (dialog.ShowDialog(this) == DialogResult.OK)
      {
        try
        {
          _treeTableView.BeginUpdate();
          
          SetBreakpoints(dialog);
        }
        catch (Exception ex)
        {
          APEnvironment.Engine.MessageService.Prompt(ex.Message, PromptChoice.OK, PromptResult.OK);
        }
        finally
        {
          _treeTableView.EndUpdate();
        }
      }
    }

    /// <summary>
    /// The dialog's breakpoint is expanded with its instance paths by ResolveBreakpointsToSet; each
    /// result that SetBreakpoint accepts is enabled if requested and then selected. Because
    /// SelectBreakpoint deselects first, only the last breakpoint set successfully ends up
    /// selected.
    /// </summary>
    private void SetBreakpoints(BreakpointDialog dialog)
    {
      BP bp = dialog.Breakpoint as BP;
      bool enable = dialog.EnableImmediately;
      BP[] bps = ResolveBreakpointsToSet(bp, dialog.AllInstancePaths);
      foreach (BP bpToSet in bps)
      {
        if (APEnvironment.BPMgr.SetBreakpoint(bpToSet))
        {
          if (enable)
            APEnvironment.BPMgr.EnableBreakpoint(bpToSet);

          SelectBreakpoint(bpToSet);
        }
      }
    }

    private void OnClearButtonItemActivate(object sender, EventArgs e)
    {
      Clear();
    }

    /// <summary>
    /// The button is enabled only when at least one breakpoint is selected, which the assert relies
    /// on.
    /// </summary>
    private void OnEnableDisableButtonItemActivate(object sender, EventArgs e)
    {
      try
      {
        _treeTableView.BeginUpdate();
        
        IBP[] bpa = SelectedBreakpoints;
        Debug.Assert(bpa.Length > 0);

        // First decide whether to enable or disable:
        // if the first (selected) breakpoint is enabled, than disable all,
        // otherwise do the reverse.
        bool doEnable = !bpa[0].IsEnabled;

        // Now change each.
        foreach (IBP bp in bpa)
        {
          if (doEnable)
            APEnvironment.BPMgr.EnableBreakpoint(bp);
          else
            APEnvironment.BPMgr.DisableBreakpoint(bp);
        }
      }
      catch (Exception ex)
      {
        APEnvironment.Engine.MessageService.Prompt(ex.Message, PromptChoice.OK, PromptResult.OK);
      }
      finally
      {
        _treeTableView.EndUpdate();
      }
    }

    /// <summary>
    /// Editing replaces the breakpoint: the old one is cleared, the dialog's result is set, and its
    /// earlier enabled state is reapplied. The early return still passes through finally, so
    /// EndUpdate runs.
    /// </summary>
    private void OnPropertiesButtonItemActivate(object sender, EventArgs e)
    {
      IBP[] bpa = SelectedBreakpoints;
      Debug.Assert(bpa.Length == 1);
      bool bWasEnabled = bpa[0].IsEnabled;
      bool bDataBreakpoint = (bpa[0] as IBP5).IsDataBreakpoint();

      BreakpointDialog dialog = new BreakpointDialog();
      dialog.Initialize(SelectedApplication, bpa[0], bDataBreakpoint, true);
      if (dialog.ShowDialog(this) == DialogResult.OK)
      {
        try
        {
          _treeTableView.BeginUpdate();
          
          APEnvironment.BPMgr.ClearBreakpoint(bpa[0]);
          
          if (!APEnvironment.BPMgr.SetBreakpoint(dialog.Breakpoint))
            return;
          if (bWasEnabled)
            APEnvironment.BPMgr.EnableBreakpoint(dialog.Breakpoint);
          else
            APEnvironment.BPMgr.DisableBreakpoint(dialog.Breakpoint);

          SelectBreakpoint(dialog.Breakpoint);
        }
        catch (Exception ex)
        {
          APEnvironment.Engine.MessageService.Prompt(ex.Message, PromptChoice.OK, PromptResult.OK);
        }
        finally
        {
          _treeTableView.EndUpdate();
        }
      }
    }

    /// <summary>
    /// Opens the default editor for the object holding the single selected breakpoint and places
    /// the caret at its Position with length 0. Any exception is ignored, so a failure simply shows
    /// nothing.
    /// </summary>
    private void OnGotoSourcePositionButtonItemActivate()
    {
      // Open the corresponding window and show the selected item.
      try
      {
        IBP[] bpa = SelectedBreakpoints;
        Debug.Assert(bpa.Length == 1);

        IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(
          bpa[0].ProjectHandle, bpa[0].ObjectGuid);
        Debug.Assert(mos != null);

        Guid factoryGuidView = APEnvironment.Engine.Frame.ViewFactoryManager.GetDefaultEditorViewFactory(
          mos.ObjectType, mos.EmbeddedObjectTypes);

        IEditorView view = APEnvironment.Engine.Frame.OpenEditorView(mos, factoryGuidView, null);
        
        if (view != null)
          view.Select(bpa[0].Position, 0);
      }
      catch { }
    }
    private void OnGotoSourcePositionButtonItemActivate(object sender, EventArgs e)
    {
      OnGotoSourcePositionButtonItemActivate();
    }

    /// <summary>
    /// Clears every breakpoint BPMgr reports for the application, not just those in the model; the
    /// first failure stops the loop and is shown.
    /// </summary>
    private void OnClearAllButtonItemActivate(object sender, EventArgs e)
    {
      try
      {
        _treeTableView.BeginUpdate();
        
        ObjectId app = SelectedApplication;
        if (app != null)
        {
          IBP[] bpa = APEnvironment.BPMgr.GetBreakpoints(app.ObjectGuid);
          Debug.Assert(bpa != null);

          foreach (IBP bp in bpa)
          {
            APEnvironment.BPMgr.ClearBreakpoint(bp);
          }
        }
      }
      catch (Exception ex)
      {
        APEnvironment.Engine.MessageService.Prompt(ex.Message, PromptChoice.OK, PromptResult.OK);
      }
      finally
      {
        _treeTableView.EndUpdate();
      }
    }

    /// <summary>
    /// Enables every breakpoint BPMgr reports for the application; an exception stops the loop,
    /// leaving later ones unchanged.
    /// </summary>
    private void OnEnableAllButtonItemActivate(object sender, EventArgs e)
    {
      try
      {
        _treeTableView.BeginUpdate();
        
        ObjectId app = SelectedApplication;
        if (app != null)
        {
          IBP[] bpa = APEnvironment.BPMgr.GetBreakpoints(app.ObjectGuid);
          Debug.Assert(bpa != null);

          foreach (IBP bp in bpa)
          {
            APEnvironment.BPMgr.EnableBreakpoint(bp);
          }
        }
      }
      catch (Exception ex)
      {
        APEnvironment.Engine.MessageService.Prompt(ex.Message, PromptChoice.OK, PromptResult.OK);
      }
      finally
      {
        _treeTableView.EndUpdate();
      }
    }

    /// <summary>
    /// Disables every breakpoint BPMgr reports for the application, with the same
    /// stop-on-first-failure behaviour.
    /// </summary>
    private void OnDisableAllButtonItemActivate(object sender, EventArgs e)
    {
      try
      {
        _treeTableView.BeginUpdate();
        
        ObjectId app = SelectedApplication;
        if (app != null)
        {
          IBP[] bpa = APEnvironment.BPMgr.GetBreakpoints(app.ObjectGuid);
          Debug.Assert(bpa != null);

          foreach (IBP bp in bpa)
          {
            APEnvironment.BPMgr.DisableBreakpoint(bp);
          }
        }
      }
      catch (Exception ex)
      {
        APEnvironment.Engine.MessageService.Prompt(ex.Message, PromptChoice.OK, PromptResult.OK);
      }
      finally
      {
        _treeTableView.EndUpdate();
      }
    }
    #endregion

    private void OnMenuButtonItemNewBreakpoint_Activate(object sender, System.EventArgs e)
    {
      NewBreakpoint(false);
    }

    private void OnMeuButtonItemNewHWBreakpoint_Activate(object sender, System.EventArgs e)
    {
      NewBreakpoint(true);
    }

    /// <summary>
    /// Double-click jumps only under the same conditions as the Go To Source button: one unlocked
    /// breakpoint selected and no active flow control.
    /// </summary>
    private void OnTreeTableViewDoubleClick(object sender, System.EventArgs e)
    {
      if (_gotoSourcePositionButtonItem.Enabled)
        OnGotoSourcePositionButtonItemActivate();
    }

    #endregion

    #region Data

    #region Constants
    /// <summary>
    /// Command id compared in CanExecuteStandardCommand and ExecuteStandardCommand; it is the only
    /// standard command this view handles.
    /// </summary>
    private static readonly Guid GUID_EDITDELETE = new Guid("{C5AAECF0-F55A-4864-871E-4584D1CCC9AF}");
    #endregion

    /// <summary>
    /// Created in OnLoad and bound to _treeTableView; null before the control loads.
    /// </summary>
    private BreakpointModel _model;

    private TD.SandBar.ToolBar _toolBar;
    private PELTELOR.ElreVia.Controls.Controls.TreeTableView _treeTableView;
    private TD.SandBar.ButtonItem _clearButtonItem;
    private TD.SandBar.ComboBoxItem _applicationComboBoxItem;
    private TD.SandBar.LabelItem _applicationLabelItem;
    private TD.SandBar.ButtonItem _clearAllButtonItem;
    private TD.SandBar.ButtonItem _disableAllButtonItem;
    private TD.SandBar.ButtonItem _enableAllButtonItem;
    private TD.SandBar.ButtonItem _enableDisableButtonItem;
    private TD.SandBar.ButtonItem _gotoSourcePositionButtonItem;
    private TD.SandBar.ButtonItem _propertiesButtonItem;
    private TD.SandBar.DropDownMenuItem _dropDownMenuItemNew;
    private TD.SandBar.MenuButtonItem _menuButtonItemNewBreakpoint;
    private TD.SandBar.MenuButtonItem _menuButtonItemNewHWBreakpoint;
    private TD.SandBar.ButtonItem _newButtonItem;
    private System.ComponentModel.IContainer components;

    #endregion
  }
}
