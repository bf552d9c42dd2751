/*
 * Provides the dockable call stack window: a toolbar with application and task labels above a tree
 * table whose rows come from CallstackModel. The constructor binds the model to the table and
 * builds the list for the active application straight away. A double-click, or the single command
 * of the context menu opened by any button but the left, opens the online editor at the selected
 * frame's position. Navigation happens only when the model state is Loaded, exactly one row is
 * selected and that row is not hidden code. The row is activated in the model before the editor
 * opens.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using PELTELOR.ElreVia.Controls.Collections;
using PELTELOR.ElreVia.Controls.Controls;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using TD.SandBar;
using PELTELOR.ElreVia.ControlsContrib.Menus;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Breakpoints
{    
    [PELTELOR.ElreVia.Core.OnlineHelp.AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_call_stack.htm")]
    [PELTELOR.ElreVia.Core.OnlineHelp.AssociatedOnlineHelpTopic("core.Breakpoints.View.chm::/Call_Stack.htm")]
    public class CallstackView : System.Windows.Forms.UserControl, PELTELOR.ElreVia.Core.Views.IView, PELTELOR.ElreVia.Core.Views.ICloseViewOnClose
    {

        #region Fields
        CallstackModel _model;
        private PELTELOR.ElreVia.Controls.Controls.TreeTableView _treeTableView;
        private TD.SandBar.ToolBar _toolBar;
        private System.ComponentModel.Container components;
        private TD.SandBar.LabelItem _labelApplicationText;
        private TD.SandBar.LabelItem _labelApplicationName;
        private TD.SandBar.LabelItem _labelSpace;
        private TD.SandBar.LabelItem _labelTaskText;
        private TD.SandBar.LabelItem _labelTaskName;
        #endregion

        #region Constructor
        public CallstackView()
        {
            InitializeComponent();
            
            // The model is given both the table and this view, and the table is bound to the model
            // before any list is built.
            _model = new CallstackModel(_treeTableView, this);
            _treeTableView.Model = _model;
            
            this._treeTableView.DoubleClick += new System.EventHandler(this.OnTreeTableViewDoubleClick);
            this._treeTableView.MouseUp += new MouseEventHandler(OnTreeTableViewMouseUp);

            try
            {
                _treeTableView.BeginUpdate();

                // initial build of the callstack list
                OnlineEventArgs args = new OnlineEventArgs(Common.ActiveApplicationGuid);
                _model.BuildCallStackList(args);
            }
            finally
            {
                _treeTableView.EndUpdate();
            }
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Disposes the designer components and then the model, passing the disposing flag on. The
        /// base class is disposed in every case.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null)
                    components.Dispose();

                _model.Dispose(disposing);
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Designer generated code
        /// <summary>
        /// Designer code. It creates the toolbar with its five labels and the tree table, and takes
        /// texts and layout from this type's resources. It sets the table to single selection with
        /// no lines and no plus/minus signs.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CallstackView));
            this._toolBar = new TD.SandBar.ToolBar();
            this._labelApplicationText = new TD.SandBar.LabelItem();
            this._labelApplicationName = new TD.SandBar.LabelItem();
            this._labelSpace = new TD.SandBar.LabelItem();
            this._labelTaskText = new TD.SandBar.LabelItem();
            this._labelTaskName = new TD.SandBar.LabelItem();
            this._treeTableView = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
            this.SuspendLayout();
            // 
            // _toolBar
            // 
            this._toolBar.AccessibleDescription = null;
            this._toolBar.AccessibleName = null;
            resources.ApplyResources(this._toolBar, "_toolBar");
            this._toolBar.BackgroundImage = null;
            this._toolBar.Font = null;
            this._toolBar.Guid = new System.Guid("b0b8b632-b9d3-4990-9062-17cd882dc16a");
            this._toolBar.Items.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this._labelApplicationText,
            this._labelApplicationName,
            this._labelSpace,
            this._labelTaskText,
            this._labelTaskName});
            this._toolBar.Name = "_toolBar";
            this._toolBar.Renderer = new TD.SandBar.WhidbeyRenderer();
            // 
            // _labelApplicationText
            // 
            resources.ApplyResources(this._labelApplicationText, "_labelApplicationText");
            // 
            // _labelApplicationName
            // 
            resources.ApplyResources(this._labelApplicationName, "_labelApplicationName");
            // 
            // _labelSpace
            // 
            resources.ApplyResources(this._labelSpace, "_labelSpace");
            // 
            // _labelTaskText
            // 
            resources.ApplyResources(this._labelTaskText, "_labelTaskText");
            // 
            // _labelTaskName
            // 
            resources.ApplyResources(this._labelTaskName, "_labelTaskName");
            // 
            // _treeTableView
            // 
            this._treeTableView.AccessibleDescription = null;
            this._treeTableView.AccessibleName = null;
            resources.ApplyResources(this._treeTableView, "_treeTableView");
            this._treeTableView.BackColor = System.Drawing.SystemColors.Window;
            this._treeTableView.BackgroundImage = null;
            this._treeTableView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._treeTableView.DoNotShrinkColumnsAutomatically = false;
            this._treeTableView.Font = null;
            this._treeTableView.GridLines = false;
            this._treeTableView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._treeTableView.HideSelection = false;
            this._treeTableView.ImmediateEdit = false;
            this._treeTableView.Indent = 20;
            this._treeTableView.KeepColumnWidthsAdjusted = true;
            this._treeTableView.Model = null;
            this._treeTableView.MultiSelect = false;
            this._treeTableView.Name = "_treeTableView";
            this._treeTableView.OpenEditOnDblClk = false;
            this._treeTableView.Scrollable = true;
            this._treeTableView.ShowLines = false;
            this._treeTableView.ShowPlusMinus = false;
            this._treeTableView.ShowRootLines = false;
            // 
            // CallstackView
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this._treeTableView);
            this.Controls.Add(this._toolBar);
            this.Font = null;
            this.Name = "CallstackView";
            this.ResumeLayout(false);

        }
        #endregion

        #region IView Members

        public Control[] Panes
        {
            get
            {
                return new Control[] { _treeTableView };
            }
        }

        public Control Control
        {
            get
            {
                return this;
            }
        }

        public System.Drawing.Icon LargeIcon
        {
            get
            {
                // The small icon is returned for the large one as well.
                return this.SmallIcon;
            }
        }

        public string Description
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CallstackViewDescription");
            }
        }

        public string Caption
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CallstackViewCaption");
            }
        }

        public PELTELOR.ElreVia.Core.Views.DockingPosition DefaultDockingPosition
        {
            get
            {
                return PELTELOR.ElreVia.Core.Views.DockingPosition.BottomAutoHideVisible;
            }
        }

        /// <summary>
        /// No standard command is reported as executable, and ExecuteStandardCommand does nothing.
        /// </summary>
        public bool CanExecuteStandardCommand(Guid commandGuid)
        {
            return false;
        }

        public void ExecuteStandardCommand(Guid commandGuid)
        {
            // intentionally left blank
        }

        #endregion

        #region ISelectable Members

        public System.Drawing.Icon SmallIcon
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.CallstackViewSmall.ico");
            }
        }

        #endregion

        #region ISelectable Members

        public PELTELOR.ElreVia.Core.Views.DockingPosition PossibleDockingPositions
        {
            get
            {
                // XOR flips the TopAutoHideVisible bits of AllDocking, which clears them where
                // AllDocking has them set and leaves every other docking position allowed.
                return PELTELOR.ElreVia.Core.Views.DockingPosition.AllDocking ^ PELTELOR.ElreVia.Core.Views.DockingPosition.TopAutoHideVisible;
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Write-only setters for the toolbar labels, with no getters.
        /// </summary>
        public string ApplicationName
        {            
            set
            {
                _labelApplicationName.Text = value;                
            }

        }
        
        public string TaskName
        {
            set
            {
                _labelTaskName.Text = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Maps each selected view node back to its model node. Both navigation paths require a
        /// result with exactly one entry.
        /// </summary>
        CallstackNode[] GetSelectedNodes()
        {
            CallstackNode[] selectedNodes = new CallstackNode[_treeTableView.SelectedNodes.Count];
            for (int i = 0; i < _treeTableView.SelectedNodes.Count; i++)
            {
                TreeTableViewNode node = _treeTableView.SelectedNodes[i];
                CallstackNode callstackNode = _treeTableView.GetModelNode(node) as CallstackNode;
                Debug.Assert(callstackNode != null);
                selectedNodes[i] = callstackNode;
            }
            return selectedNodes;
        }

        void OnTreeTableViewMouseUp(object sender, MouseEventArgs e)
        {
            // Left-button releases are ignored, so any other button opens the menu.
            if (e.Button == MouseButtons.Left)
            {
                return;
            }

            if (GetSelectedNodes().Length != 1)
            {
                return;
            }

            PopupMenu pm = new PopupMenu();
            MenuCommand command = new MenuCommand(APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "GoToSourceCodeCommandName"));
            // The command is shown but disabled while the application is not Loaded.
            command.Enabled = (_model.State == ApplicationState.Loaded);
            command.Tag = MenuActionType.GoToSourceCode;
            pm.MenuCommands.Add(command);
            MenuCommand returnCommand = pm.TrackPopup(this.PointToScreen(new System.Drawing.Point(e.X, e.Y)));

            // TrackPopup yields null when the menu is closed without a choice.
            if (returnCommand == null)
            {
                return;
            }

            if ((MenuActionType)returnCommand.Tag == MenuActionType.GoToSourceCode)
            {
                ShowCallStackPosition();
            }
        }

        void OnTreeTableViewDoubleClick(object sender, EventArgs e)
        {
            ShowCallStackPosition();
        }

        /// <summary>
        /// Checks three guards in order: the application is Loaded, exactly one row is selected,
        /// and the row is not hidden code. If any guard fails, the call ends without effect.
        /// </summary>
        void ShowCallStackPosition()
        {
            if (_model.State != ElreVia.Core.Online.ApplicationState.Loaded)
                return;

            CallstackNode[] selectedNodes = GetSelectedNodes();
            if (selectedNodes.Length != 1)
            {
                return;
            }

            CallstackNode node = selectedNodes[0];

            if (node.HiddenCode)
                return;

            // Clearing the flag under a lock on the node object serializes it with any other code
            // that locks the same node.
            lock (node)
            {
                node.NeedsInstancePathCalculation = false;
            }

            // The node is activated before the existence check, so the row is marked even when the
            // object no longer exists and no editor opens.
            _model.ActivateNode(node);

            if (APEnvironment.ObjectMgr.ExistsObject(node.ProjectHandle, node.ObjectGuid))
            {
                // Opens the editor at the frame's position, passing the editor instance path from
                // the location information.
                Common.OpenOnlineEditorView(node.ProjectHandle, node.ObjectGuid, node.Position, node.FullInstancePath);
            }
        }
        #endregion
    }
}
