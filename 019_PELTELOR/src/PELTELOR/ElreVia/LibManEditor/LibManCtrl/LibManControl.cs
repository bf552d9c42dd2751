/*
 * Hosts the library manager editor: a library tree with a toolbar on top and a contents control
 * below, editing one library manager object picked by project handle and object guid. SetObject
 * chooses the object, and GetObjectToRead or GetObjectToModify fetch it lazily into one cached
 * meta object whose content-change handler follows it as it is swapped. Toolbar clicks, standard
 * commands and selection changes go to a controller created in the internal constructor, which
 * builds the tree model and passes it back through SetTableModel. Undo compound actions are
 * counted so reloads and content updates wait until the outermost action ends. Cross-references
 * and back/forward buttons move the tree selection through a navigation history list.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

using PELTELOR.ElreVia;

using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Security;
using PELTELOR.ElreVia.Core.Views;

using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.LibManObject;

using PELTELOR.ElreVia.LibManEditor.InputsOutputsView;
using PELTELOR.ElreVia.LibManEditor.LibraryFinder;

using PELTELOR.ElreVia.Controls.Collections;
using PELTELOR.ElreVia.NavigatorControl;

using PELTELOR.ElreVia.Utilities;

using System.Linq;
#endregion

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// Implements the editor, view, printing and navigator contracts at once, so Editor, Control
    /// and Win32Window all return this same instance.
    /// </summary>
    [AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_obj_library_manager.htm")]
    [AssociatedOnlineHelpTopic("core.libmaneditor.editor.chm::/editor_window.htm")]
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)",
        Justification = "Class cannot be divided into subclasses because of released interfaces")]
    public class LibManControl : UserControl, ILibManEditor4, ILibManEditor3, ILibManEditor2, ILibManEditor, IEditorView, IView, IEditor, IPrintable, INavigator, ILibraryFinderConsumer, ILibManModelListener
    {
        #region Member definitions

        /// <summary>
        /// Cached meta object, either a read copy or a modify copy; null means the next access
        /// fetches it again. Whichever copy is cached is the one with OnItemContentChanged
        /// attached, so every replacement must detach from the old one first.
        /// </summary>
        private IMetaObject _metaObject;

        /// <summary>
        /// Passed to RefillNavigator on every tree selection change; the NavigateTo overloads set
        /// it just before they change the selection so the contents navigator shows that object.
        /// </summary>
        private Guid _objectGuidToSelectForRefillNavigator = Guid.Empty;

        /// <summary>
        /// the one and only library tree model of this editor
        /// </summary>
        private LibraryTreeModel _libraryTreeModel;

        /// <summary>
        /// the one and only extension handler of this editor
        /// </summary>
        private readonly ExtensionHandler _extensionHandler;

        /// <summary>
        /// Translates between the static ids seen by callers of GetSelection and Select and the
        /// unique ids used inside the tree; it stays null until a reload finds an ILibManObject9.
        /// </summary>
        private LibraryIdMapping _libraryIdMapping;

        /// <summary>
        /// Controller that receives every toolbar action, standard command and selection change
        /// from this control.
        /// </summary>
        private readonly ILibManViewListener _viewListener;

        /// <summary>
        /// Visited navigation targets, oldest first; _iCurrNavigationPosition indexes the entry
        /// currently shown.
        /// </summary>
        private readonly LList<NavigationHistoryItem> _navigationHistory;

        private int _iCurrNavigationPosition;

        /// <summary>
        /// Set while back or forward is running so the selection change it causes does not add
        /// another history entry; AddToNavigationHistory clears it when it consumes it.
        /// </summary>
        private bool _bDuringBackOrForward;

        /// <summary>
        /// True while Reload runs, so content-change events raised by the reload itself are
        /// ignored.
        /// </summary>
        private bool _bInReload;

        /// <summary>
        /// Guards Select against re-entry while it changes the tree selection.
        /// </summary>
        private bool _selecting;

        /// <summary>
        /// Nesting depth of undo compound actions; any value above zero defers reloads and content
        /// updates.
        /// </summary>
        private int _InCompoundActionCnt;

        /// <summary>
        /// Records that a reload was requested during a compound action and must run when the
        /// outermost action ends.
        /// </summary>
        private bool bReloadAfterCompoundAction;

        /// <summary>
        /// Nesting depth of OnItemContentChanged, so nested calls share one BeginUpdate/EndUpdate
        /// pair on the tree.
        /// </summary>
        private int _reentranceCount;

        #endregion

        #region Constructors

        public LibManControl()
        {
            InitializeComponent();
            // The designer sets no image for the parameters button, so it is built here from an
            // icon handle.
            _parametersButton.Image = Bitmap.FromHicon(Icons.VarParameter.Handle);
            _libraryTree.DoubleClick += OnLibraryTree_DoubleClick;
        }

        /// <summary>
        /// Only this constructor wires the contents control and creates the controller and history
        /// list; the parameterless one builds the designer layout only, leaving _viewListener and
        /// _navigationHistory null.
        /// </summary>
        internal LibManControl(int iCurrNavigationPosition)
            : this()
        {

            // The contents control receives LibManItemProvider, so it reads the current single
            // selection from this tree on demand.
            _contentsControl.Navigator = this;
            _toolStrip.Renderer = new ProfessionalToolStripRenderer();
            _contentsControl.Initialize(true, LibManItemProvider, this);
            // The controller gets this instance in both roles it needs and calls back into it, for
            // example through SetTableModel and AddToNavigationHistory.
            _viewListener = new LibManController(this, this);
            _navigationHistory = new LList<NavigationHistoryItem>();
            _iCurrNavigationPosition = iCurrNavigationPosition;

            // History is empty at start, so neither direction can be used until
            // AddToNavigationHistory enables the buttons.
            _NavigateBackButton.Enabled = false;
            _NavigateForwardButton.Enabled = false;

            _extensionHandler = new ExtensionHandler(this);
        }
        #endregion

        #region Properties

        internal ILibManViewListener LibManViewListener
        {
            get { return _viewListener; }
        }
        #endregion

        #region methods

        public override bool Equals(object obj)
        {
            // Two editors are equal when they show the same object of the same project, whatever
            // their UI state.
            LibManControl other = obj as LibManControl;
            return other != null && ProjectHandle == other.ProjectHandle && ObjectGuid == other.ObjectGuid;
        }

        public override int GetHashCode()
        {
            // XOR of the two keys used by Equals, so equal editors always hash alike.
            return ProjectHandle.GetHashCode() ^ ObjectGuid.GetHashCode();
        }

        /// <summary>
        /// Gets a value indicating whether this instance's library tree has the focus.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance's library tree has the focus; otherwise, <c>false</c>.
        /// </value>
        public bool IsLibraryTreeFocused
        {
            // ContainsFocus is also true when a child control of the tree holds the focus.
            get { return _libraryTree.ContainsFocus; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The controller is told the UI exists before any event below can reach it.
            _viewListener.PresentationLayerCreated();
            // Reloads whenever a certificate is marked trusted, passing it on to the controller's
            // reload; OnHandleDestroyed removes this subscription.
            APEnvironment.SecurityMgr.X509CertificateTrusted += OnX509CertificateTrusted;

            // Compound action tracking works only when the project's undo manager implements
            // IUndoManager2; with a plain one, reloads are never deferred.
            IUndoManager2 undoMgr = APEnvironment.ObjectMgr.GetUndoManager(ProjectHandle) as IUndoManager2;
            if (undoMgr != null)
            {
                undoMgr.BeforeBeginCompoundAction += UndoMgrOnBeforeBeginCompoundAction;
                undoMgr.AfterEndCompoundAction += UndoMgrOnAfterEndCompoundAction;
            }
            _libraryTree.SelectionChanged += OnLibraryTreeSelectionChanged;
            _libraryTree.MouseUp += OnLibraryTreeMouseUp;
        }

        private void OnX509CertificateTrusted(object sender, X509CertificateTrustEventArgs e)
        {
            // Runs the full Reload path, so it is deferred like any other reload while a compound
            // action is open.
            Reload(e.TrustedCertificate);
        }

        #region ControlDefinitions

        private TreeTableView _libraryTree;
        private Panel _topPanel;
        private Splitter _horzSplitter;
        private LibraryContentsControl _contentsControl;
        private ToolStrip _toolStrip;
        private ToolStripButton _addButton;
        private ToolStripButton _deleteButton;
        private ToolStripButton _propertiesButton;
        private ToolStripButton _detailsButton;
        private ToolStripButton _tryToReloadButton;
        private ToolStripButton _placeholdersButton;
        private ToolStripButton _parametersButton;
        private ToolStripButton _repositoryButton;
        private ToolStripButton _InfoButton;
        private ToolStripSeparator _propertiesSeparator;
        private ToolStripSeparator _placeholdersSeparator;
        private ToolStripSeparator _repositorySeparator;
        private ToolStripButton _downloadMissingLibrariesButton;
        private ToolStripSeparator _downloadSeparator;
        private ToolStripButton _NavigateForwardButton;
        private ToolStripButton _NavigateBackButton;
        /// <summary>
        /// This button takes its resources and Name from the "_findButton" key, so its Name differs
        /// from the field name.
        /// </summary>
        private ToolStripButton _summaryButton;
        private CaptionStyleHintPanel _hintPanel;
        private IContainer components;

        #endregion ControlDefinitions

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LibManControl));
            this._propertiesSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._placeholdersSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._repositorySeparator = new System.Windows.Forms.ToolStripSeparator();
            this._libraryTree = new PELTELOR.ElreVia.Controls.Controls.TreeTableView();
            this._topPanel = new System.Windows.Forms.Panel();
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._addButton = new System.Windows.Forms.ToolStripButton();
            this._deleteButton = new System.Windows.Forms.ToolStripButton();
            this._propertiesButton = new System.Windows.Forms.ToolStripButton();
            this._detailsButton = new System.Windows.Forms.ToolStripButton();
            this._tryToReloadButton = new System.Windows.Forms.ToolStripButton();
            this._downloadSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._downloadMissingLibrariesButton = new System.Windows.Forms.ToolStripButton();
            this._placeholdersButton = new System.Windows.Forms.ToolStripButton();
            this._parametersButton = new System.Windows.Forms.ToolStripButton();
            this._repositoryButton = new System.Windows.Forms.ToolStripButton();
            this._InfoButton = new System.Windows.Forms.ToolStripButton();
            this._NavigateForwardButton = new System.Windows.Forms.ToolStripButton();
            this._NavigateBackButton = new System.Windows.Forms.ToolStripButton();
            this._summaryButton = new System.Windows.Forms.ToolStripButton();
            this._horzSplitter = new System.Windows.Forms.Splitter();
            this._contentsControl = new PELTELOR.ElreVia.LibManEditor.LibManCtrl.LibraryContentsControl(true);
            this._hintPanel = new CaptionStyleHintPanel();
            this._topPanel.SuspendLayout();
            this._toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _propertiesSeparator
            // 
            this._propertiesSeparator.Name = "_propertiesSeparator";
            resources.ApplyResources(this._propertiesSeparator, "_propertiesSeparator");
            // 
            // _placeholdersSeparator
            // 
            this._placeholdersSeparator.Name = "_placeholdersSeparator";
            resources.ApplyResources(this._placeholdersSeparator, "_placeholdersSeparator");
            // 
            // _repositorySeparator
            // 
            this._repositorySeparator.Name = "_repositorySeparator";
            resources.ApplyResources(this._repositorySeparator, "_repositorySeparator");
            // 
            // _libraryTree
            // 
            this._libraryTree.AllowColumnReorder = false;
            resources.ApplyResources(this._libraryTree, "_libraryTree");
            this._libraryTree.AutoRestoreSelection = false;
            this._libraryTree.BackColor = System.Drawing.SystemColors.Window;
            this._libraryTree.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._libraryTree.DoNotShrinkColumnsAutomatically = false;
            this._libraryTree.ForceFocusOnClick = false;
            this._libraryTree.GridLines = false;
            this._libraryTree.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._libraryTree.HideSelection = false;
            this._libraryTree.ImmediateEdit = false;
            this._libraryTree.Indent = 20;
            this._libraryTree.KeepColumnWidthsAdjusted = true;
            this._libraryTree.Model = null;
            this._libraryTree.MultiSelect = true;
            this._libraryTree.Name = "_libraryTree";
            this._libraryTree.NoSearchStrings = false;
            this._libraryTree.OnlyWhenFocused = false;
            this._libraryTree.OpenEditOnDblClk = false;
            this._libraryTree.ReadOnly = false;
            this._libraryTree.Scrollable = true;
            this._libraryTree.ShowLines = true;
            this._libraryTree.ShowPlusMinus = true;
            this._libraryTree.ShowRootLines = true;
            this._libraryTree.ToggleOnDblClk = false;
            // 
            // _topPanel
            // 
            this._topPanel.Controls.Add(this._libraryTree);
            this._topPanel.Controls.Add(this._hintPanel);
            this._topPanel.Controls.Add(this._toolStrip);
            resources.ApplyResources(this._topPanel, "_topPanel");
            this._topPanel.Name = "_topPanel";
            // 
            // _toolStrip
            // 
            this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._addButton,
            this._deleteButton,
            this._propertiesSeparator,
            this._propertiesButton,
            this._detailsButton,
            this._tryToReloadButton,
	        this._downloadSeparator,
            this._downloadMissingLibrariesButton,
	        this._placeholdersSeparator,
            this._placeholdersButton,
            this._parametersButton,
            this._repositorySeparator,
            this._repositoryButton,
            this._InfoButton,
            this._NavigateForwardButton,
            this._NavigateBackButton,
            this._summaryButton});
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.Name = "_toolStrip";
            // 
            // _addButton
            // 
            this._addButton.Image = Strings.AddLibrary;
            resources.ApplyResources(this._addButton, "_addButton");
            this._addButton.Name = "_addButton";
            this._addButton.Click += new System.EventHandler(this.OnAddButtonClick);
            // 
            // _deleteButton
            // 
            this._deleteButton.Image = Strings.Delete;
            resources.ApplyResources(this._deleteButton, "_deleteButton");
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.Click += new System.EventHandler(this.OnDeleteButtonClick);
            // 
            // _propertiesButton
            // 
            this._propertiesButton.Image = Strings.Properties;
            resources.ApplyResources(this._propertiesButton, "_propertiesButton");
            this._propertiesButton.Name = "_propertiesButton";
            this._propertiesButton.Click += new System.EventHandler(this.OnPropertiesButtonClick);
            // 
            // _detailsButton
            // 
            this._detailsButton.Image = Strings.Details;
            resources.ApplyResources(this._detailsButton, "_detailsButton");
            this._detailsButton.Name = "_detailsButton";
            this._detailsButton.Click += new System.EventHandler(this.OnDetailsButtonClick); 
            // 
            // _tryToReloadButton
            // 
            resources.ApplyResources(this._tryToReloadButton, "_tryToReloadButton");
            this._tryToReloadButton.Name = "_tryToReloadButton";
            this._tryToReloadButton.Click += new System.EventHandler(this.OnTryToReloadButtonClick);
            // 
            // _downloadSeparator
            // 
            this._downloadSeparator.Name = "_downloadSeparator";
            resources.ApplyResources(this._downloadSeparator, "_downloadSeparator");
            // 
            // _downloadMissingLibrariesButton
            // 
            this._downloadMissingLibrariesButton.Image = Strings.Download;
            resources.ApplyResources(this._downloadMissingLibrariesButton, "_downloadMissingLibrariesButton");
            this._downloadMissingLibrariesButton.Name = "_downloadMissingLibrariesButton";
            this._downloadMissingLibrariesButton.Click += new System.EventHandler(this.OnDownloadMissingLibrariesButtonClick);
            // 
            // _placeholdersButton
            // 
            this._placeholdersButton.Image = Strings.Placeholders;
            resources.ApplyResources(this._placeholdersButton, "_placeholdersButton");
            this._placeholdersButton.Name = "_placeholdersButton";
            this._placeholdersButton.Click += new System.EventHandler(this.OnPlaceholdersButtonClick);
            // 
            // _parametersButton
            // 
            resources.ApplyResources(this._parametersButton, "_parametersButton");
            this._parametersButton.Name = "_parametersButton";
            this._parametersButton.Click += new System.EventHandler(this.OnParametersButtonClick);
            // 
            // _repositoryButton
            // 
            this._repositoryButton.Image = Strings.LibManEditorSmall;
            resources.ApplyResources(this._repositoryButton, "_repositoryButton");
            this._repositoryButton.Name = "_repositoryButton";
            this._repositoryButton.Click += new System.EventHandler(this.OnRepositoryButtonClick);
            // 
            // _InfoButton
            // 
            resources.ApplyResources(this._InfoButton, "_InfoButton");
            this._InfoButton.Name = "_InfoButton";
            this._InfoButton.Click += new System.EventHandler(this.OnInfoButtonClick);
            // 
            // _NavigateForwardButton
            // 
            this._NavigateForwardButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._NavigateForwardButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._NavigateForwardButton, "_NavigateForwardButton");
            this._NavigateForwardButton.Name = "_NavigateForwardButton";
            this._NavigateForwardButton.Click += new System.EventHandler(this.OnNavigateForwardButton_Click);
            // 
            // _NavigateBackButton
            // 
            this._NavigateBackButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._NavigateBackButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._NavigateBackButton, "_NavigateBackButton");
            this._NavigateBackButton.Name = "_NavigateBackButton";
            this._NavigateBackButton.Click += new System.EventHandler(this.OnNavigateBackButton_Click);
            // 
            // _summaryButton
            // 
            resources.ApplyResources(this._summaryButton, "_findButton");
            this._summaryButton.Name = "_findButton";
            this._summaryButton.Click += new System.EventHandler(this.OnSummaryButtonClick);
            // 
            // _horzSplitter
            // 
            resources.ApplyResources(this._horzSplitter, "_horzSplitter");
            this._horzSplitter.Name = "_horzSplitter";
            this._horzSplitter.TabStop = false;
            // 
            // _contentsControl
            // 
            resources.ApplyResources(this._contentsControl, "_contentsControl");
            this._contentsControl.Name = "_contentsControl";
            // 
            // hintPanel
            // 
            resources.ApplyResources(this._hintPanel, "_hintPanel");
            this._hintPanel.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this._hintPanel.Name = "_hintPanel";
            // 
            // LibManControl
            // 
            this.Controls.Add(this._contentsControl);
            this.Controls.Add(this._horzSplitter);
            this.Controls.Add(this._topPanel);
            resources.ApplyResources(this, "$this");
            this.Name = "LibManControl";
            this._topPanel.ResumeLayout(false);
            this._topPanel.PerformLayout();
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.ResumeLayout(false);
        }

        public IMetaObject GetObjectToRead()
        {
            // Only a null cache triggers a fetch; if a modify copy is cached, it is returned as is
            // instead of a fresh read copy.
            if (_metaObject == null)
            {
                IObjectManager om = APEnvironment.ObjectMgr;
                _metaObject = om.GetObjectToRead(ProjectHandle, ObjectGuid);
                Debug.Assert(_metaObject != null);
                // Handlers go onto the newly fetched object so content changes made elsewhere
                // refresh this view.
                AttachEventHandlers(_metaObject.Object as ILibManObject);
            }
            return _metaObject;
        }

        /// <summary>
        /// Set only by SetObject; together with ProjectHandle it identifies the edited object.
        /// </summary>
        public Guid ObjectGuid
        {
            get;
            private set;
        }

        public void Reload()
        {
            Reload(null);
        }

        /// <summary>
        /// Rebuilds the view from the object manager; a certificate just trusted is passed through
        /// to the controller, and null is used for a plain reload.
        /// </summary>
        private void Reload(X509Certificate2 cert)
        {
            // Inside a compound action only the request is recorded;
            // UndoMgrOnAfterEndCompoundAction runs it when the depth drops back to zero.
            if (InCompoundAction)
            {
                bReloadAfterCompoundAction = true;
                return;
            }
            // BeginUpdate and the _bInReload flag bracket the whole rebuild so the tree repaints
            // once and change events from the rebuild are skipped.
            _libraryTree.BeginUpdate();
            _bInReload = true;

            if (_metaObject?.Object is ILibManObject libManObject)
            {
                DetachEventHandlers(libManObject);
            }
            // Dropping the cache forces the controller's reload to fetch the object fresh through
            // GetObjectToRead or GetObjectToModify.
            _metaObject = null;

            _viewListener.Reload(cert);
            _extensionHandler.Reload();

            // _metaObject was cleared above, so this branch only runs when the reload calls
            // fetched the object again through this control; otherwise the previous mapping stays
            // in use.
            if (_metaObject?.Object is ILibManObject9 lmo)
            {
                 _libraryIdMapping = new LibraryIdMapping(lmo);
            }

            // Toolbar states and the contents pane are refreshed for whatever selection survived
            // the rebuild.
            OnLibraryTreeSelectionChanged(this, EventArgs.Empty);

            ShowHintWhichLibMan();

            _bInReload = false;
            _libraryTree.EndUpdate();
        }

        /// <summary>
        /// Shows which library manager is open: an empty parent guid gives the pool hint, otherwise
        /// the parent application's full name is formatted into the hint; if the parent stub is not
        /// found the hint text is left unchanged.
        /// </summary>
        private void ShowHintWhichLibMan()
        {
            if (Guid.Empty == _metaObject.ParentObjectGuid)
            {
                _hintPanel.HintText = Strings.HintWhichLibManPool;
            }
            else
            {
                IMetaObjectStub app = APEnvironment.ObjectMgr.GetMetaObjectStub(_metaObject.ProjectHandle, _metaObject.ParentObjectGuid);
                if (app != null)
                {
                    string appName = APEnvironment.ObjectMgrUtilities.GetFullApplicationName(app);
                    _hintPanel.HintText = string.Format(Strings.HintWhichLibManApp, appName);
                }
            }
        }

        /// <summary>
        /// Switches the editor to another object: detaches from the cached copy, stores the new
        /// keys and drops the cache so the next access loads the new object. Extensions are
        /// recreated for it.
        /// </summary>
        public void SetObject(int nProjectHandle, Guid objectGuid)
        {
            if (_metaObject != null)
            {
                DetachEventHandlers(_metaObject.Object as ILibManObject);
            }

            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            _metaObject = null;
            _extensionHandler.CreateExtensions();
        }

        public int ProjectHandle
        {
            get;
            private set;
        }

        /// <summary>
        /// Saves the model, but only if some one else set the model to modify
        /// </summary>
        /// <param name="bCommit">if true the modified model will be commited at the end of the save</param>
        public void Save(bool bCommit)
        {
            // Extensions save first, and do so even when the library manager object itself is not
            // written.
            _extensionHandler.Save(bCommit);
            // Nothing is written while only a read copy is held or while the controller reports an
            // open compound action.
            if (_metaObject != null && _metaObject.IsToModify && !_viewListener.InCompoundAction)
            {
                // After writing, the modify copy is dropped and replaced by a fresh read copy, so
                // handlers move to the object now held by the object manager.
                APEnvironment.ObjectMgr.SetObject(_metaObject, bCommit, this);
                DetachEventHandlers(_metaObject.Object as ILibManObject);
                _metaObject = null;
                GetObjectToRead();
            }
        }

        public IMetaObject GetObjectToModify()
        {
            try
            {
                // A cached read copy is exchanged for a modify copy, with the handler moved
                // across; an existing modify copy is reused.
                if (_metaObject == null || !_metaObject.IsToModify)
                {
                    if (_metaObject != null)
                    {
                        DetachEventHandlers(_metaObject.Object as ILibManObject);
                    }
                    IObjectManager om = APEnvironment.ObjectMgr;
                    _metaObject = om.GetObjectToModify(ProjectHandle, ObjectGuid);
                    Debug.Assert(_metaObject != null);
                    AttachEventHandlers(_metaObject.Object as ILibManObject);
                }
                return _metaObject;
            }
            catch
            {
                // Any failure to get a modify copy becomes null, so GetLibManObject(true) also
                // returns null.
                return null;
            }
        }


        public int ComparePositions(long nPosition1, long nPosition2)
        {
            // Reports every pair of positions as equal; positions here are library ids, which have
            // no order.
            return 0;
        }

        /// <summary>
        /// Returns current selection containing LibManId
        /// </summary>
        /// <param name="nPosition">LibManId</param>
        /// <param name="nLength">Always 1</param>
        public void GetSelection(out long nPosition, out int nLength)
        {
            // An active extension page answers first; if it handles the request, its values are
            // returned without id translation.
            if (_extensionHandler.GetSelection(out nPosition, out nLength)) return;

            var selectedNodes = _libraryTree.SelectedNodes;
            // With several nodes selected only the first is reported; with none, the values from
            // the extension handler's out parameters remain.
            if (selectedNodes.Count > 0)
            {
                TreeTableViewNode selectedNode = selectedNodes[0];
                LibraryTreeNode libTreeNode = _libraryTree.GetModelNode(selectedNode) as LibraryTreeNode;
                Debug.Assert(libTreeNode != null);
                nPosition = libTreeNode.ItemId;
                nLength = 1;
            }

            // Translate unique id to static id
            if (_libraryIdMapping != null)
            {
                // Tree nodes carry unique ids, but callers work with static ids, so the reported
                // position is mapped back before returning.
                nPosition = _libraryIdMapping.GetStaticIdByUniqueId(nPosition);
            }
        }

        private ILibManNode FindLibManNode(long nLibraryId)
        {
            // Searches the object model rather than the tree; the result still has to be located
            // in the tree by FindLibraryTreeNode.
            ILibManObject9 lmo = GetObjectToRead().Object as ILibManObject9;
            Debug.Assert(lmo != null);
            var nodeFinder = new LibraryTreeNodeFinder();
            return nodeFinder.FindLibManNode(nLibraryId, lmo);
        }

        /// <summary>
        /// Finds a LibManNode with name "displayName". The returned node is for sure
        /// the first of its kind. 
        /// </summary>
        /// <param name="displayName"></param>
        /// <returns>The node being searched for (null if not found)</returns>
        private ILibManNode FindLibManNode(string displayName)
        {
            // Same search as the id overload, but by display name; the finder's first hit is
            // returned.
            ILibManObject9 lmo = GetObjectToRead().Object as ILibManObject9;
            Debug.Assert(lmo != null);
            var nodeFinder = new LibraryTreeNodeFinder();
            return nodeFinder.FindLibManNode(displayName, lmo);
        }

        /// <summary>
        /// Returns a LibraryTreeNode, does NOT search recursively but only
        /// uses direct children.
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        private LibraryTreeNode GetChildWithId(long itemId, LibraryTreeNode parent)
        {
            // Start at sentinel if parent is null
            ITreeTableNode currentParent = parent ?? _libraryTreeModel.Sentinel;
            // Linear scan of one level only. Example: a parent with children whose ids are 4, 9
            // and 12, asked for 9, returns the second child; asked for 5, returns null.
            for (int childNo = 0; childNo < currentParent.ChildCount; childNo++)
            {
                LibraryTreeNode child = currentParent.GetChild(childNo) as LibraryTreeNode;
                if (child != null && child.ItemId == itemId)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Same comment as found for FindLibraryTreeNode
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="displayName"></param>
        /// <returns></returns>
        [Obsolete( "warning: slow performance, do not use for search in whole libman" )]
        private LibraryTreeNode FindLibraryTreeNode(LibraryTreeNode parent, string displayName)
        {
            // Start at sentinel if parent is null
            ITreeTableNode currentParent = parent ?? _libraryTreeModel.Sentinel;
            // Two passes: all direct children are compared first, and only then is each child's
            // subtree searched in order, so a match on a shallower level of the same parent wins
            // over one deeper down.
            for (int childNo = 0; childNo < currentParent.ChildCount; childNo++)
            {
                LibraryTreeNode child = currentParent.GetChild(childNo) as LibraryTreeNode;
                ILibManItem libManItem = child?.Item;

                IManagedLibrary managedLib;
                // Managed items compare by their library; placeholders compare by the library they
                // currently resolve to; other items never match.
                if (libManItem is IManagedLibManItem managedItem)
                {
                    managedLib = managedItem.ManagedLibrary;
                }
                else if (libManItem is IPlaceholderLibManItem placeholderItem)
                {
                    managedLib = placeholderItem.EffectiveResolution;
                }
                else
                {
                    managedLib = null;
                }
                if (managedLib != null && string.Equals(managedLib.DisplayName, displayName, StringComparison.OrdinalIgnoreCase))
                {
                    return child;
                }
            }
            for (int childNo = 0; childNo < currentParent.ChildCount; childNo++)
            {
                LibraryTreeNode child = currentParent.GetChild(childNo) as LibraryTreeNode;
                LibraryTreeNode childsChild = FindLibraryTreeNode(child, displayName);
                if (childsChild != null)
                {
                    return childsChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a LibraryTreeNode of this editor, corresponding to libManNode
        /// </summary>
        /// <param name="libManNode"></param>
        /// <returns></returns>
        private LibraryTreeNode FindLibraryTreeNode(ILibManNode libManNode)
        {
            // Ids are pushed from the node up to its root; the walk below starts at the top level,
            // so it matches only if the array yields them root first.
            LStack<long> stack = new LStack<long>();
            stack.Push(libManNode.Id);
            ILibManNode node = libManNode;
            while (node.ParentNode != null)
            {
                node = node.ParentNode;
                stack.Push(node.Id);
            }

            LibraryTreeNode parentTreeNode = null;
            // Each id must be a direct child of the node found for the previous id; a single
            // missing level returns null even if the item exists deeper elsewhere.
            foreach (long id in stack.ToArray())
            {
                LibraryTreeNode child = GetChildWithId(id, parentTreeNode);
                if (child == null)
                {
                    return null;
                }
                parentTreeNode = child;
            }
            return parentTreeNode;
        }
        /// <summary>
        /// Goes from a library id to the model node and then to the tree node; null if either step
        /// fails.
        /// </summary>
        private LibraryTreeNode FindLibraryTreeNode(long nLibraryId)
        {
            var node = FindLibManNode(nLibraryId);
            if (node == null)
            {
                return null;
            }
            return FindLibraryTreeNode(node);
        }

        /// <summary>
        /// Finds the LibraryTreeNode representing a LibraryInfo (= IManagedLibrary), identified by it's display name
        /// </summary>
        /// <param name="displayName"></param>
        /// <returns>The LibraryTreeNode (null if not found)</returns>
        private LibraryTreeNode FindLibraryTreeNode(string displayName)
        {
            var node = FindLibManNode(displayName);
            if (node == null) {
                return null;
            }
            return FindLibraryTreeNode(node);
        }

        public void Select(long nPosition, int nLength)
        {
            // Callers pass static ids, which are mapped to the unique ids used by the tree before
            // anything else.
            long itemId = nPosition;

            // Translate static id to unique id
            if (_libraryIdMapping != null) {
                itemId = _libraryIdMapping.GetUniqueIdByStaticId(itemId);
            }

            // Extensions see the translated id and may handle the request themselves.
            if (_extensionHandler.Select(nLength, itemId)) return;

            if (_selecting)
                return;

            // A zero length or an id of -1 means nothing to select.
            if (nLength == 0 || itemId == -1)
                return;

            // Both interface checks must pass; an object lacking either leaves the selection
            // unchanged.
            if (!(GetObjectToRead().Object is ILibManObject6))
                return;

            if (!(GetObjectToRead().Object is ILibManObject))
                return;
            _selecting = true;
            try
            {
                
                LibraryTreeNode found = FindLibraryTreeNode(itemId);
                if (found != null)
                {
                    TreeTableViewNode cachedNode = _libraryTree.GetViewNode(found);
                    if (cachedNode != null)
                    {
                        cachedNode.EnsureVisible();
                        // An already selected node keeps the whole existing selection; otherwise
                        // the selection is replaced by this single node.
                        if (!cachedNode.Selected)
                        {
                            _libraryTree.DeselectAll();
                            cachedNode.Selected = true;
                            cachedNode.Focus();
                        }
                    }
                }
            }
            finally
            {
                _selecting = false;
            }
        }

        /// <summary>
        /// Does nothing; markers have no effect in this view.
        /// </summary>
        public void UnmarkAll(object tag)
        {
        }

        public IEditor Editor
        {
            get { return this; }
        }

        /// <summary>
        /// Does nothing, matching UnmarkAll.
        /// </summary>
        public void Mark(long nPosition, int nLength, object tag)
        {
        }

        public bool CanExecuteStandardCommand(Guid commandGuid)
        {
            // The contents control has first say on standard commands; the controller is asked
            // only when it declines.
            if (_contentsControl.CanExecuteStandardCommand(commandGuid))
                return true;
            return _viewListener.CanExecuteStandardCommand(commandGuid);
        }

        public Control[] Panes
        {
            get
            {
                // The tree is always the first pane, followed by whatever panes the contents
                // control reports.
                LList<Control> panes = new LList<Control> { _libraryTree };
                panes.AddRange(_contentsControl.Panes);
                return panes.ToArray();
            }
        }

        public Control Control
        {
            get { return this; }
        }

        public Icon LargeIcon
        {
            get { return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.LibManEditor.Resources.LibManEditorLarge.ico"); }
        }

        public string Description
        {
            get { return APEnvironment.ObjectMgr.GetFullName(ProjectHandle, ObjectGuid); }
        }

        public string Caption
        {
            get
            {
                // Prefers the name from the project structure; objects not found there fall back
                // to the name of their meta object stub.
                IPSNode node = APEnvironment.ObjectMgr.GetProjectStructure(ProjectHandle).FindNode(ObjectGuid, true);
                if (node != null)
                {
                    return node.GetName(true);
                }
                else
                {
                    return APEnvironment.ObjectMgr.GetMetaObjectStub(ProjectHandle, ObjectGuid).Name;
                }
            }
        }

        public DockingPosition DefaultDockingPosition
        {
            get { return DockingPosition.Document; }
        }

        public void ExecuteStandardCommand(Guid commandGuid)
        {
            // As in CanExecuteStandardCommand, the contents control runs the command if it can,
            // otherwise the controller does.
            if ( _contentsControl.ExecuteStandardCommand(commandGuid) )
                return;

            _viewListener.ExecuteStandardCommand(commandGuid);
        }

        public Icon SmallIcon
        {
            get { return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.LibManEditor.Resources.LibManEditorSmall.ico"); }
        }

        public DockingPosition PossibleDockingPositions
        {
            get { return DockingPosition.Document; }
        }

        public void SetFrameCursor(Cursor cursor)
        {
            // The cursor is changed only when the engine frame is a Windows Forms form; otherwise
            // the call does nothing.
            Form form = APEnvironment.Engine.Frame as Form;
            if (form != null)
                form.Cursor = cursor;
        }

        public DialogResult ShowDialog(Form dialog)
        {
            // This control is passed as owner, so the dialog is modal to the window holding the
            // editor.
            return dialog.ShowDialog(this);
        }

        public void FocusLibraryTree()
        {
            _libraryTree.Focus();
            _libraryTree.Select();
        }

        public ILibManObject GetLibManObject(bool bToModify)
        {
            IMetaObject metaObject;
            // Asking to modify may exchange the cached read copy for a modify copy, see
            // GetObjectToModify.
            if (bToModify)
                metaObject = GetObjectToModify();
            else
                metaObject = GetObjectToRead();
            if (metaObject == null)
                return null;
            return metaObject.Object as ILibManObject;
        }

        public string SelectedExtensionPageIdentifier
        {
            get { return _extensionHandler.SelectedExtensionPageIdentifier; }
            set { _extensionHandler.SelectedExtensionPageIdentifier = value; }
        }

        /// <summary>
        /// Returns the selected nodes from the _libraryTree; 
        /// if the current tab page is a extension page, we return an empty array
        /// </summary>
        /// <returns></returns>
        private LibraryTreeNode[] GetSelectedNodes()
        {
            // While an extension page is shown the tree selection is treated as empty, so commands
            // and the item provider ignore it.
            if (SelectedExtensionPageIdentifier != null)
                return new LibraryTreeNode[] { };

            LibraryTreeNode[] selectedLibraryTreeNodes = new LibraryTreeNode[_libraryTree.SelectedNodes.Count];
            for (int i = 0; i < _libraryTree.SelectedNodes.Count; i++)
            {
                TreeTableViewNode viewNode = _libraryTree.SelectedNodes[i];
                // Tree view nodes are mapped back to their model nodes; the array keeps the tree's
                // selection order.
                LibraryTreeNode libTreeNode = _libraryTree.GetModelNode(viewNode) as LibraryTreeNode;
                Debug.Assert(libTreeNode != null);
                selectedLibraryTreeNodes[i] = libTreeNode;
            }
            return selectedLibraryTreeNodes;
        }

        internal IList<LibraryTreeNode> GetSelectedTopLevelNodes()
        {
            LList<LibraryTreeNode> selectedTopLevelNodes = new LList<LibraryTreeNode>();
            if (SelectedExtensionPageIdentifier == null)
            {
                    foreach (TreeTableViewNode viewNode in _libraryTree.SelectedNodes)
                    {
                        LibraryTreeNode libTreeNode = _libraryTree.GetModelNode(viewNode) as LibraryTreeNode;
                        Debug.Assert(libTreeNode != null);
                        // Only nodes without a parent count; selected children of libraries are
                        // left out of this list.
                        if (libTreeNode.Parent == null)
                        {
                            selectedTopLevelNodes.Add(libTreeNode);
                        }
                    }
            }
            return selectedTopLevelNodes;
        }

        public void SetSelectedNodes(long[] itemIds)
        {
            try
            {
                // Clearing the extension page identifier brings the tree selection back into
                // effect before it is changed.
                SelectedExtensionPageIdentifier = null;
                _libraryTree.BeginUpdate();
                Debug.Assert(GetLibManObject(false) != null);
                _libraryTree.DeselectAll();
                if (itemIds != null)
                {
                    foreach (long itemId in itemIds)
                    {
                        // Ids are looked up in the model as given, without static-to-unique
                        // translation; unknown ids are skipped.
                        ITreeTableNode itemNode = _libraryTreeModel.FindNode(itemId);
                        TreeTableViewNode viewNode = itemNode != null ? _libraryTree.GetViewNode(itemNode) : null;
                        if (viewNode != null)
                        {
                            viewNode.Selected = true;
                            // Each found node takes the focus in turn, so the last selected one
                            // ends up focused.
                            viewNode.Focus();
                            viewNode.EnsureVisible();
                        }
                    }
                }
            }
            finally
            {
                _libraryTree.EndUpdate();
            }
        }
        #endregion
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Mirrors OnLoad in reverse: handlers on the cached object, the controller,
            // certificate and undo subscriptions, then tree events.
            if (_metaObject?.Object is ILibManObject libManObject) {
                DetachEventHandlers(libManObject);
            }
            _viewListener.PresentationLayerDestroyed();
            APEnvironment.SecurityMgr.X509CertificateTrusted -= OnX509CertificateTrusted;
            try
            {
                IUndoManager2 undoMgr = APEnvironment.ObjectMgr.GetUndoManager(ProjectHandle) as IUndoManager2;
                if (undoMgr != null)
                {
                    undoMgr.BeforeBeginCompoundAction -= UndoMgrOnBeforeBeginCompoundAction;
                    undoMgr.AfterEndCompoundAction -= UndoMgrOnAfterEndCompoundAction;
                }
            }
            catch (InvalidProjectHandleException)
            {

            }
            _libraryTree.SelectionChanged -= OnLibraryTreeSelectionChanged;
            _libraryTree.MouseUp -= OnLibraryTreeMouseUp;
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Can be called from outside the library manager to refresh the whole GUI
        /// </summary>
        public void LibraryTreeSelectionChanged()
        {
            // Runs the same refresh as a real selection change, sending the control itself as
            // sender.
            OnLibraryTreeSelectionChanged(this, EventArgs.Empty);
        }

        #region private methods
        private bool InCompoundAction
        {
            get { return _InCompoundActionCnt > 0; }
        }

        private void UndoMgrOnAfterEndCompoundAction(object sender, EventArgs e)
        {
            // Clamped at zero so an end without a matching begin cannot leave the depth negative.
            _InCompoundActionCnt--;
            if (_InCompoundActionCnt < 0)
                _InCompoundActionCnt = 0;
            // Example: begin (depth 1), begin (2), a content change sets the flag, end (1) does
            // nothing, end (0) reloads and clears the flag.
            if (!InCompoundAction && bReloadAfterCompoundAction)
            {
                Reload();
                bReloadAfterCompoundAction = false;
            }
        }

        private void UndoMgrOnBeforeBeginCompoundAction(object sender, EventArgs e)
        {
            // Starting a new outermost action discards any stale reload request.
            if (_InCompoundActionCnt == 0)
                bReloadAfterCompoundAction = false;
            _InCompoundActionCnt++;
        }

        private void AttachEventHandlers(ILibManObject lmo)
        {
            Debug.Assert(lmo != null);
            // Every attach is paired with a detach before _metaObject is replaced, so at most one
            // object notifies this view.
            lmo.ItemContentChanged += OnItemContentChanged;
        }

        private void DetachEventHandlers(ILibManObject lmo)
        {
            Debug.Assert(lmo != null);
            lmo.ItemContentChanged -= OnItemContentChanged;
        }

        private void OnItemContentChanged(object sender, LibManItemEventArgs e)
        {
            // Changes caused by Reload are skipped because the reload rebuilds the whole view
            // anyway.
            if (_bInReload)
                return;
            if (InCompoundAction)
            {
                // During a compound action one full reload afterwards replaces the individual
                // updates.
                bReloadAfterCompoundAction = true;
                return;
            }

            if (_reentranceCount == 0) {
                _libraryTree.BeginUpdate();
            }
            ++_reentranceCount;

            // Library infos are refreshed first, then only the changed item is updated in the
            // model, then selection-dependent state is refreshed.
            _viewListener.UpdateLibraryInfos(false);
            _libraryTreeModel.ModifyItem(e.Item.Id);
            OnLibraryTreeSelectionChanged(this, EventArgs.Empty);

            --_reentranceCount;
            if (_reentranceCount == 0) {
                _libraryTree.EndUpdate();
            }
        }

        private void OnLibraryTreeSelectionChanged(object sender, EventArgs e)
        {
            // The controller gets both the top-level part and the full selection, then the
            // contents navigator is refilled with the pending navigation target.
            _viewListener.NodeSelectionChanged(GetSelectedTopLevelNodes(), GetSelectedNodes());
            _contentsControl.RefillNavigator(_objectGuidToSelectForRefillNavigator);

            // When called internally with this control as sender, the focus moves to the editor
            // itself.
            if (sender is Control c)
            {
                c.Focus();
            }
        }

        private void OnLibraryTree_DoubleClick(object sender, EventArgs e)
        {
            IList<LibraryTreeNode> selectedNodes = GetSelectedTopLevelNodes();
            // A double-click acts only when exactly one top-level node is selected.
            if (1 == selectedNodes.Count)
            {
                _viewListener.DoubleClickPerformed(selectedNodes[0]);
            }
        }
        private void OnLibraryTreeMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Only the right button opens the frame's context menu, positioned at the mouse
                // point within the tree.
                APEnvironment.Engine.Frame.DisplayContextMenu(
                    Guid.Empty,
                    null,
                    null,
                    _libraryTree,
                    new Point(e.X, e.Y));
            }
        }

        #endregion

        #region IPrintable Members

        public IPrintPainter CreatePrintPainter(long nPosition, int nLength)
        {
            // Position and length are ignored; the painter prints the whole read copy of the
            // object.
            return new LibManPrintPainter(GetLibManObject(false));
        }

        #endregion

        public void RefreshViews()
        {
            // Passing null refreshes the contents views without a variable to highlight.
            _contentsControl.RefreshViews(null);
        }

        private ILibManItem LibManItemProvider()
        {
            LibraryTreeNode[] selectedNodes = GetSelectedNodes();
            // Provides an item only for exactly one selected node; on an extension page the
            // selection is empty and null is returned.
            if (selectedNodes != null && selectedNodes.Length == 1)
            {
                ILibManObject libManObject = GetLibManObject(false);
                Debug.Assert(libManObject != null);
                return libManObject.Find(selectedNodes[0].ItemId);
            }
            return null;
        }

        public void SelectObject(int projectHandle, Guid objectGuid)
        {
            IProject project = APEnvironment.Engine.Projects.GetProjectByHandle(projectHandle);
            if (project == null)
            {
                return;
            }
            // The project's Id is used as the library id to locate the tree node for that project.
            LibraryTreeNode foundTreeNode = this.FindLibraryTreeNode(project.Id);
            if (foundTreeNode == null)
            {
                return;
            }
            TreeTableViewNode cachedNode = _libraryTree.GetViewNode(foundTreeNode);
            if (cachedNode != null)
            {
                cachedNode.EnsureVisible();
                _libraryTree.DeselectAll();
                cachedNode.Selected = true;
                cachedNode.Focus();
                _libraryTree.Focus();
                _libraryTree.Select();
            }

            // Focus moves to the contents control only if it could select the object; otherwise
            // the tree keeps the focus.
            if (_contentsControl.SetSelectedObject(projectHandle, objectGuid))
            {
                _contentsControl.Focus();
                _contentsControl.Select();
            }
        }

        public void SelectObject(int projectHandle, Guid objectGuid, string variable)
        {
            this.SelectObject(projectHandle, objectGuid);
            // After the object is selected, the views are refreshed with the variable name.
            _contentsControl.RefreshViews(variable);
        }

        #region Contents Button Clicks
        /// <summary>
        /// The toolbar handlers from here down only forward the click to the controller.
        /// </summary>
        private void OnAddButtonClick(object sender, EventArgs e)
        {
            _viewListener.Add();
        }

        private void OnDeleteButtonClick(object sender, EventArgs e)
        {
            _viewListener.Delete();
        }

        private void OnPropertiesButtonClick(object sender, EventArgs e)
        {
            _viewListener.ShowPropertiesDialog();
        }

        private void OnDetailsButtonClick(object sender, EventArgs e)
        {
            _viewListener.ShowDetailsDialog();
        }

        private void OnTryToReloadButtonClick(object sender, EventArgs e)
        {
            _viewListener.TryToReloadLibrary();
        }

        private void OnPlaceholdersButtonClick(object sender, EventArgs e)
        {
            _viewListener.ShowPlaceholders();
        }

        private void OnParametersButtonClick(object sender, EventArgs e)
        {
            _viewListener.ShowParameterDialog();
        }

        private void OnRepositoryButtonClick(object sender, EventArgs e)
        {
            _viewListener.ShowRepositoryDialog();
        }

        private void OnDownloadMissingLibrariesButtonClick(object sender, EventArgs e)
        {
            _viewListener.DownloadMissingLibraries();
        }
         
        private void OnInfoButtonClick(object sender, EventArgs e)
        {
            _viewListener.ShowIconExplanation();
        }


        private void OnSummaryButtonClick(object sender, EventArgs e)
        {
            _viewListener.ShowSummary(this);
        }
        #endregion

        #region INavigator members

        public INavigatorControl NavigatorControl
        {
            get
            {
                return _contentsControl.NavigatorControl;
            }
        }

        public Control LibraryTreeControl
        {
            get
            {
                return _libraryTree;
            }
        }

        public void NavigateTo(ISignature sign)
        {
            // Get the library info by the name
            LibraryInfo selectedLibraryInfo = null;
            // The signature's library path is compared with library display names ignoring case;
            // the first match wins.
            foreach (LibraryInfo li in _libraryTreeModel.LibInfoTable.AllLibraryInfos)
            {
                if (string.Compare(sign.LibraryPath, li.DisplayName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    selectedLibraryInfo = li;
                    break;
                }
            }
            if (selectedLibraryInfo == null)
            {
                return;
            }

            // We search only in the children of the selected library
            SelectedTreeTableViewNodeCollection selectedTVNodes = _libraryTree.SelectedNodes;
            // Search starts from the single selected node; with none or several selected,
            // navigation does nothing.
            if (selectedTVNodes == null || 1 != selectedTVNodes.Count)
            {
                return;
            }

            LibraryTreeNode topLevelNode = _libraryTree.GetModelNode(selectedTVNodes[0]) as LibraryTreeNode;
            if (topLevelNode != null)
            {
                // The library must be a child of the selected item, otherwise we have no chance to
                // find our item
                LibraryTreeNode libraryNode = this.FindLibraryTreeNode(topLevelNode, selectedLibraryInfo.DisplayName);
                // When the library is not below the selected node, that node itself is selected
                // again so the navigator can still be refilled.
                if (null == libraryNode)
                    libraryNode = topLevelNode;

                TreeTableViewNode libViewNode = _libraryTree.GetViewNode(libraryNode);
                if (libViewNode != null)
                {
                    // History is recorded only for navigations not started by the back and forward
                    // buttons.
                    if (!_bDuringBackOrForward)
                    {
                        this.AddToNavigationHistory(sign.ObjectGuid, selectedLibraryInfo.DisplayName, sign.OrgName);
                    }
                    // Set before the selection changes so that the refill triggered by the new
                    // selection uses this object.
                    _objectGuidToSelectForRefillNavigator = sign.ObjectGuid;
                    selectedTVNodes[0].Selected = false;
                    libViewNode.Selected = true;
                }
            }
        }

        /// <summary>
        ///  Selects the librayry node given by displayName.
        /// </summary>
        /// <param name="navigationHistoryItem"></param>
        private void NavigateTo(NavigationHistoryItem navigationHistoryItem)
        {
            // Unlike NavigateTo(ISignature), the library is searched anywhere in the tree by its
            // display name.
            LibraryTreeNode foundTreeNode = this.FindLibraryTreeNode(navigationHistoryItem.DisplayName);
            if (foundTreeNode != null)
            {
                // Deselect all before setting a new one
                TreeTableViewNode cachedNode = _libraryTree.GetViewNode(foundTreeNode);
                if (cachedNode != null)
                {
                    SelectedTreeTableViewNodeCollection selectedNodes = _libraryTree.SelectedNodes;
                    if (selectedNodes != null)
                    {
                        foreach (TreeTableViewNode selectedNode in selectedNodes)
                        {
                            selectedNode.Selected = false;
                        }
                    }
                    // Set before selecting, for the same reason as in NavigateTo(ISignature).
                    _objectGuidToSelectForRefillNavigator = navigationHistoryItem.ObjectGuid;
                    cachedNode.Selected = true;
                }
            }
        }

        private void EnableNavigationButtons()
        {
            // Example: with three entries, position 1 enables both buttons, position 0 only
            // forward and position 2 only back.
            _NavigateBackButton.Enabled = 0 < _iCurrNavigationPosition;
            _NavigateForwardButton.Enabled = _iCurrNavigationPosition < _navigationHistory.Count - 1;
        }

        internal void AddToNavigationHistory(Guid gdObject, string stDisplayName, string stName)
        {
            // One call is swallowed after back or forward, and the flag is cleared by it.
            if (_bDuringBackOrForward)
            {
                _bDuringBackOrForward = false;
                return;
            }
            NavigationHistoryItem navigationHistoryItem = new NavigationHistoryItem(gdObject, stDisplayName, stName);
            bool bAppendToList = true;
            int listCount = _navigationHistory.Count;
            // Duplicates are detected only against the last entry, so A, B, A is still stored as
            // three entries.
            if (0 < listCount)
            {
                // Do not add the same navigation item twice
                bAppendToList = !navigationHistoryItem.Equals(_navigationHistory[listCount - 1]);
            }
            if (bAppendToList)
            {
                _navigationHistory.Add(navigationHistoryItem);
            }

            // The position always moves to the end; entries after the old position are kept.
            // Example: history A, B, C at position 0, then navigating to D gives A, B, C, D at
            // position 3.
            _iCurrNavigationPosition = _navigationHistory.Count - 1;
            EnableNavigationButtons();
        }

        private void OnNavigateForwardButton_Click(object sender, EventArgs e)
        {
            // The flag is set while navigating so that the selection change which follows does
            // not add a history entry.
            _bDuringBackOrForward = true;
            // Relies on the button being disabled at the end of the list to keep the index in
            // range.
            _iCurrNavigationPosition++;
            this.NavigateTo(_navigationHistory[_iCurrNavigationPosition]);
            _bDuringBackOrForward = false;
            this.EnableNavigationButtons();
        }

        private void OnNavigateBackButton_Click(object sender, EventArgs e)
        {
            // Same flow as forward; the back button is disabled at position 0, which keeps the
            // index in range.
            _bDuringBackOrForward = true;
            _iCurrNavigationPosition--;
            this.NavigateTo(_navigationHistory[_iCurrNavigationPosition]);
            _bDuringBackOrForward = false;
            this.EnableNavigationButtons();
        }
        #endregion

        #region FindInLibraryManager

        public void ShowOccurrences(IEnumerable<ILibManNode> nodes)
        {
            Cursor oldCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            IProgressCallback callback = null;
            try
            {
                callback = APEnvironment.Engine.StartLengthyOperation();
                callback.Abortable = true;
                // The ids are collected into a set; the recursive walk removes each id on its
                // first hit.
                HashSet<long> libManIds = new HashSet<long>(nodes.Select(nd => (nd.Id)));
                // The tree is collapsed and the old selection cleared so afterwards only the found
                // occurrences are expanded and selected.
                _libraryTree.CollapseAll();
                foreach (TreeTableViewNode node in _libraryTree.SelectedNodes)
                {
                    node.Selected = false;
                }
                int topCount = _libraryTreeModel.Sentinel.ChildCount;
                // Progress counts the top-level nodes; each one reports its index and item name.
                callback.NextTask(Strings.SelectingLibrariesProgress, topCount, string.Empty);
                for (int i = 0; i < topCount; i++)
                {
                    LibraryTreeNode node = _libraryTreeModel.Sentinel.GetChild(i) as LibraryTreeNode;
                    if (node != null)
                    {
                        if (node is GroupingNode groupingNode)
                        {
                            // Grouping nodes are searched only if they allow the library finder to
                            // look into their children.
                            if (!groupingNode.ConsiderChildNodesInLibraryFinderConsumer)
                                continue;
                        }

                        if (null != node.Item?.Name)
                        {
                            callback.TaskProgress(node.Item.Name, i);
                        }
                        this.ShowOccurrences(libManIds, node, callback);
                    }
                }
            }
            finally
            {
                if (callback != null)
                {
                    callback.Finish();
                }
                this.Cursor = oldCursor;
            }
        }

        private void ShowOccurrences(HashSet<long> hsLibManIds, LibraryTreeNode node, IProgressCallback callback)
        {
            ILibManItem libManItem = node.Item;
            if (libManItem != null)
            {
                // Only the first node found for an id is selected, because the id is removed from
                // the set right away.
                if (hsLibManIds.Contains(libManItem.Id))
                {
                    this.EnsureVisibleAndSelect(node);
                    hsLibManIds.Remove(libManItem.Id);
                }
            }
            int childCount = node.ChildCount;
            for (int i = 0; i < childCount; i++)
            {
                LibraryTreeNode childNode = node.GetChild(i) as LibraryTreeNode;
                if (childNode != null)
                {
                    ShowOccurrences(hsLibManIds, childNode, callback);
                    // Abort is checked after each child subtree, so a running search stops between
                    // subtrees.
                    if (callback.Aborting)
                    {
                        return;
                    }
                }
            }
        }

        void ExpandParentNodes(ITreeTableNode node)
        {
            if (node != null)
            {
                // Recurses to the root first, so outer ancestors are expanded before inner ones.
                this.ExpandParentNodes(node.Parent);
                this.ExpandNode(node as LibraryTreeNode);
            }
        }

        private void EnsureVisibleAndSelect(LibraryTreeNode node)
        {
            this.ExpandParentNodes(node.Parent);
            // Parents are expanded directly, but the selection itself is marshalled to the primary
            // thread through the engine.
            APEnvironment.Engine.InvokeInPrimaryThread(new SelectNodeDelegate(this.SelectNode), new object[] { node }, true);
        }

        private void ExpandNode(LibraryTreeNode node)
        {
            TreeTableViewNode viewNode = _libraryTree.GetViewNode(node);
            // Nodes without a view node are skipped.
            viewNode?.Expand();
        }

        delegate void SelectNodeDelegate(LibraryTreeNode node);

        private void SelectNode(LibraryTreeNode node)
        {
            TreeTableViewNode viewNode = _libraryTree.GetViewNode(node);
            if (viewNode != null)
            {
                viewNode.EnsureVisible();
                // Adds to the current selection without clearing it, so every occurrence stays
                // selected.
                viewNode.Selected = true;
            }
        }
        #endregion

        public void SetVisible(EEditorPosition eEditorPosition, bool bVisible)
        {
            switch (eEditorPosition)
            {
                case EEditorPosition.Repository:
                    // Repository and download buttons hide or show their separator with them; the
                    // other buttons toggle alone.
                    _repositoryButton.Visible = bVisible;
                    _repositorySeparator.Visible = bVisible;
                    break;
                case EEditorPosition.Placeholders:
                    _placeholdersButton.Visible = bVisible;
                    break;
                case EEditorPosition.DownloadMissingLibraries:
                    _downloadMissingLibrariesButton.Visible = bVisible;
                    _downloadSeparator.Visible = bVisible;
                    break;
                case EEditorPosition.TryToReload:
                    _tryToReloadButton.Visible = bVisible;
                    break;
                case EEditorPosition.Parameters:
                    _parametersButton.Visible = bVisible;
                    break;
                default:
                    // Positions without a case only trigger a debug assertion; release builds
                    // ignore them.
                    System.Diagnostics.Debug.Assert(false, string.Format("Missing case <{0}> in method SetVisible", eEditorPosition));
                    break;
            }
        }

        public void SetEnabled(EEditorPosition eEditorPosition, bool bEnable)
        {
            switch (eEditorPosition)
            {
                case EEditorPosition.Parameters:
                    // Only these six positions can be enabled or disabled; others hit the debug
                    // assertion.
                    this._parametersButton.Enabled = bEnable;
                    break;
                case EEditorPosition.Placeholders:
                    this._placeholdersButton.Enabled = bEnable;
                    break;
                case EEditorPosition.Details:
                    this._detailsButton.Enabled = bEnable;
                    break;
                case EEditorPosition.Delete:
                    this._deleteButton.Enabled = bEnable;
                    break;
                case EEditorPosition.Properties:
                    this._propertiesButton.Enabled = bEnable;
                    break;
                case EEditorPosition.DownloadMissingLibraries:
                    this._downloadMissingLibrariesButton.Enabled = bEnable;
                    break;
                default:
                    System.Diagnostics.Debug.Assert(false, string.Format("Missing case <{0}> in method SetEnabled", eEditorPosition));
                    break;
            }
        }

        public void SetTableModel(LibraryTreeModel tableModel)
        {
            // View and field must point to the same model, because the search methods read the
            // field while the view shows the other.
            _libraryTree.Model = tableModel;
            _libraryTreeModel = tableModel;
        }

        /// <summary>
        /// Wraps a model change in BeginUpdate/EndUpdate; the finally block ends the update even if
        /// the action throws.
        /// </summary>
        public void ExecuteLibraryTreeModifyingAction(Action action) {
            try {
                _libraryTree.BeginUpdate();
                action.Invoke();
            } finally {
                _libraryTree.EndUpdate();
            }
        }

        public IWin32Window Win32Window => this;
    }
}
