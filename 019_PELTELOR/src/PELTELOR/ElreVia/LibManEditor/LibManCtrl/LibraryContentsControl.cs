/*
 * Shows the contents of one library beside a set of tabs. RefillNavigator asks the item provider
 * for the selected tree item and resolves its library. When the display name changed, it unloads
 * the previously loaded temporary library project and loads the new one, then rebuilds the
 * navigator from a library browser. Every selection, whether by the user or by code, ends in
 * ShowDetails. ShowDetails rewrites the details text, reinitializes the inputs/outputs view,
 * builds a graphical painter when the object exists in the loaded project, and clears the
 * documentation so that ShowDocumentation fills it lazily once its tab is visible. The project is
 * loaded before the navigator is filled, and it is unloaded on a library change or on dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManEditor.InputsOutputsView;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.NavigatorControl;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// The lower part of the editor: the objects of the selected library (its navigator) and, for
    /// the library or the selected object, its details, inputs and outputs, graphical preview and
    /// documentation. The library project is opened read-only while its contents are shown (unless
    /// it is open anyway), so that the language model knows its declarations. An object selected by
    /// the user is a navigation (Back/Forward of the editor).
    /// </summary>
    internal class LibraryContentsControl : UserControl
    {
        private readonly TreeView _navigator = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly TextBox _details = NewTextBox();
        private readonly InputsOutputsView.InputsOutputsView _inputsOutputs = new InputsOutputsView.InputsOutputsView { Dock = DockStyle.Fill };
        private readonly Panel _graphicalView = new DoubleBufferedPanel { Dock = DockStyle.Fill, BackColor = System.Drawing.Color.White };
        private readonly TextBox _documentation = NewTextBox();
        private readonly TabPage _graphicalPage;
        private readonly TabPage _documentationPage;
        private readonly bool _bShowLibraryDetails;
        private Func<ILibManItem> _itemProvider;
        private LibManControl _editor;
        private ILibraryBrowser _browser;
        private IManagedLibrary _library;
        /// <summary>
        /// -1 means no project handle is known; ShowDetails builds a graphical painter only when
        /// this is 0 or more.
        /// </summary>
        private int _nLibraryHandle = -1;
        /// <summary>
        /// Set only when LoadLibraryProject had to load the library itself, so UnloadLibraryProject
        /// never closes a project that was already open.
        /// </summary>
        private string _stTemporaryLibraryId;
        /// <summary>
        /// Null when the selected object has no graphical preview; the Paint handler then draws
        /// nothing.
        /// </summary>
        private GraphicalViewPainter _painter;
        /// <summary>
        /// The variable highlighted in the inputs/outputs view; set by RefreshViews and reset by
        /// every navigator selection.
        /// </summary>
        private string _stVariable;

        internal LibraryContentsControl(bool bShowLibraryDetails)
        {
            _bShowLibraryDetails = bShowLibraryDetails;
            _tabs.TabPages.Add(NewPage(Strings.TabDetails, _details));
            _tabs.TabPages.Add(NewPage(Strings.TabInputsOutputs, _inputsOutputs));
            _tabs.TabPages.Add(_graphicalPage = NewPage(Strings.TabGraphical, _graphicalView));
            _tabs.TabPages.Add(_documentationPage = NewPage(Strings.TabDocumentation, _documentation));
            var split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(_navigator);
            split.Panel2.Controls.Add(_tabs);
            Controls.Add(split);
            _navigator.AfterSelect += OnNavigatorAfterSelect;
            _graphicalView.Paint += (s, e) => _painter?.Paint(_graphicalView, e);
            // Documentation is produced only when the user switches to its tab, not on every
            // selection.
            _tabs.SelectedIndexChanged += (s, e) => ShowDocumentation();
        }

        private static TextBox NewTextBox() => new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

        private static TabPage NewPage(string stText, Control control)
        {
            var page = new TabPage(stText);
            page.Controls.Add(control);
            return page;
        }

        /// <summary>
        /// Gets the signatures that the user navigates to.
        /// </summary>
        internal INavigator Navigator
        {
            get => _navigatorTarget;
            set
            {
                _navigatorTarget = value;
                _inputsOutputs.ViewListener.Navigator = value;
            }
        }

        /// <summary>
        /// The setter also hands the navigator to the inputs/outputs view listener, so navigations
        /// started there reach the same target.
        /// </summary>
        private INavigator _navigatorTarget;

        internal void Initialize(bool bShowGraphicalView, Func<ILibManItem> itemProvider, LibManControl editor)
        {
            _itemProvider = itemProvider;
            _editor = editor;
            // Only the page is removed; ShowDetails still builds a painter, which is then never
            // shown.
            if (!bShowGraphicalView)
                _tabs.TabPages.Remove(_graphicalPage);
        }

        internal Control[] Panes => new Control[] { _navigator, _tabs };

        /// <summary>
        /// The adapter reports no selected structured-view nodes and ignores UpdateNodes.
        /// </summary>
        internal INavigatorControl NavigatorControl => new NavigatorControlAdapter(_navigator);

        /// <summary>The text shown beside the navigator.</summary>
        internal string DetailsText => _details.Text;

        /// <summary>The names of the objects the navigator shows, depth first.</summary>
        internal IEnumerable<string> NavigatorNames => AllNodes(_navigator.Nodes).Select(n => n.Text);

        internal InputsOutputsView.InputsOutputsView InputsOutputs => _inputsOutputs;

        internal string DocumentationText => _documentation.Text;

        /// <summary>
        /// No standard command is handled here; both methods report false.
        /// </summary>
        internal bool CanExecuteStandardCommand(Guid commandGuid) => false;

        internal bool ExecuteStandardCommand(Guid commandGuid) => false;

        protected override void Dispose(bool disposing)
        {
            // Releases a temporary library project that this control loaded, if any.
            if (disposing)
                UnloadLibraryProject();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Shows the contents of the library selected in the tree (nothing if not exactly one is);
        /// the object with the guid is selected when the library holds it.
        /// </summary>
        internal void RefillNavigator(Guid objectGuidToSelect)
        {
            ILibManItem item = _itemProvider?.Invoke();
            IManagedLibrary library = item != null ? Common.GetReferencedLibrary(item, out _) : null;
            // Compared by display name, nulls included: two non-library items keep the state,
            // while moving from a library to a non-library item unloads the project and leaves
            // _library null.
            if (library?.DisplayName != _library?.DisplayName)
            {
                UnloadLibraryProject();
                _library = library;
                LoadLibraryProject();
            }
            // BeginUpdate/EndUpdate suppress redrawing while the whole tree is cleared and
            // refilled.
            _navigator.BeginUpdate();
            _navigator.Nodes.Clear();
            if (_library != null)
            {
                // The cached browser is reused when it already lists the library; otherwise a new
                // browser is fetched and searched once more, and a miss there passes null to
                // GetNodes.
                IManagedLibrary browserLibrary = _browser?.Libraries.FirstOrDefault(l => l.DisplayName == _library.DisplayName);
                if (browserLibrary == null)
                {
                    _browser = APEnvironment.ManagedLibraryMgr.GetLibraryBrowser(null, false);
                    browserLibrary = _browser.Libraries.FirstOrDefault(l => l.DisplayName == _library.DisplayName);
                }
                AddNodes(_navigator.Nodes, _browser.GetNodes(browserLibrary));
            }
            _navigator.EndUpdate();
            // Programmatic selection raises AfterSelect with action Unknown, so details are shown
            // but no navigation is recorded; an unknown guid selects nothing.
            if (objectGuidToSelect != Guid.Empty)
                _navigator.SelectedNode = AllNodes(_navigator.Nodes).FirstOrDefault(n => ((ILibraryBrowserNode)n.Tag).ObjectGuid == objectGuidToSelect);
            // Called in any case, so the library summary appears even when nothing is selected.
            ShowDetails();
        }

        /// <summary>
        /// The library project of the library shown, opened read-only unless it is open.
        /// </summary>
        private void LoadLibraryProject()
        {
            // Reset first, so a missing path or a failed load leaves no stale handle.
            _nLibraryHandle = -1;
            string stPath = _library != null ? APEnvironment.ManagedLibraryMgr.GetFilePath(_library) : null;
            if (stPath == null)
                return;
            // A project already open at the path is used as is and is not treated as temporary.
            IProject project = APEnvironment.Engine.Projects.GetProjectByPath(stPath);
            try
            {
                if (project == null)
                {
                    // Loaded only when nothing is open at that path; the lookup is then repeated
                    // to obtain its handle.
                    _stTemporaryLibraryId = APEnvironment.LibraryLoader.LoadTemporaryLibrary(_library, stPath, out _);
                    project = APEnvironment.Engine.Projects.GetProjectByPath(stPath);
                }
                _nLibraryHandle = project?.Handle ?? -1;
            }
            catch (Exception)
            {
                // After a failure there is nothing to unload later, and the handle stays -1.
                _stTemporaryLibraryId = null;
            }
        }

        private void UnloadLibraryProject()
        {
            if (_stTemporaryLibraryId != null)
                APEnvironment.LibraryLoader.UnloadTemporaryLibrary(_stTemporaryLibraryId);
            _stTemporaryLibraryId = null;
            _nLibraryHandle = -1;
        }

        private static void AddNodes(TreeNodeCollection target, ILibraryBrowserNode[] nodes)
        {
            if (nodes == null)
                return;
            // Hidden nodes are skipped together with their whole subtree; a null child array ends
            // the recursion at the check above.
            foreach (ILibraryBrowserNode node in nodes.Where(n => !n.IsHidden))
            {
                var treeNode = new TreeNode(node.Name) { Tag = node };
                target.Add(treeNode);
                AddNodes(treeNode.Nodes, node.Nodes);
            }
        }

        /// <summary>
        /// Lazy pre-order walk: a parent comes before its children, and siblings keep the browser's
        /// order.
        /// </summary>
        private static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in AllNodes(node.Nodes))
                    yield return child;
            }
        }

        /// <summary>
        /// Null without a selection or when a node's Tag is not a browser node.
        /// </summary>
        private ILibraryBrowserNode SelectedNode => _navigator.SelectedNode?.Tag as ILibraryBrowserNode;

        /// <summary>
        /// The signature of the selected object; null without one.
        /// </summary>
        private ISignature SelectedSignature => SelectedNode != null ? APEnvironment.LanguageModelMgr.FindSignature(SelectedNode.ObjectGuid, out _) : null;

        private void OnNavigatorAfterSelect(object sender, TreeViewEventArgs e)
        {
            // A variable chosen for the previous object does not apply to the new one.
            _stVariable = null;
            ShowDetails();
            ISignature signature = SelectedSignature;
            // Only user actions such as mouse or keyboard become navigations; selections made from
            // code (RefillNavigator, SetSelectedObject) do not.
            if (signature != null && e.Action != TreeViewAction.Unknown)
                Navigator?.NavigateTo(new NavigatorSignature(signature));
        }

        private void ShowDetails()
        {
            var sb = new StringBuilder();
            ILibraryBrowserNode node = SelectedNode;
            if (node != null)
            {
                sb.AppendLine(node.Name);
                // The comment line appears only for nodes that implement the extended interface
                // and carry a non-empty comment.
                if (node is ILibraryBrowserNode2 node2 && !string.IsNullOrEmpty(node2.Comment))
                    sb.AppendLine(node2.Comment);
            }
            else if (_library != null && _bShowLibraryDetails)
            {
                // The library summary is shown only when no object is selected and the control was
                // created to show library details.
                sb.AppendLine(_library.DisplayName);
                sb.AppendLine(Strings.DetailsTitle + ": " + _library.Title);
                sb.AppendLine(Strings.DetailsVersion + ": " + _library.Version);
                sb.AppendLine(Strings.DetailsCompany + ": " + _library.Company);
                sb.AppendLine(Strings.DetailsDefaultNamespace + ": " + _library.DefaultNamespace);
                if (_library.Dependencies != null && _library.Dependencies.Length > 0)
                    sb.AppendLine(Strings.DetailsDependencies + ": " + string.Join(", ", _library.Dependencies));
            }
            _details.Text = sb.ToString();
            ISignature signature = SelectedSignature;
            // Without a selected node the view gets null; with a node but no signature found, it
            // gets a wrapper around null. The focus control is not used.
            _inputsOutputs.ViewListener.Initialize(node != null ? new SignatureOrPropertyInfo(signature) : null, _stVariable, Guid.Empty, out Control focus);
            // A painter requires a signature, a loaded project handle and the object's existence
            // in that project; otherwise the preview stays blank after the repaint.
            _painter = signature != null && _nLibraryHandle >= 0 && APEnvironment.ObjectMgr.ExistsObject(_nLibraryHandle, node.ObjectGuid)
                ? new GraphicalViewPainter(signature, _nLibraryHandle, node.ObjectGuid, Guid.Empty) : null;
            _graphicalView.Invalidate();
            // Clearing the text makes ShowDocumentation regenerate it, since a non-empty text
            // counts as already produced.
            _documentation.Text = string.Empty;
            ShowDocumentation();
        }

        /// <summary>
        /// The documentation page of the library (or of the selected object) from the library
        /// manager's documentation provider, made when there is none yet; only while its tab is shown.
        /// </summary>
        private void ShowDocumentation()
        {
            // An error message or the no-documentation text also counts as produced, so a failure
            // is not retried until the selection or library changes.
            if (_tabs.SelectedTab != _documentationPage || _library == null || _documentation.Text.Length > 0)
                return;
            // Guid.Empty asks for the library's own page.
            Guid objectGuid = SelectedNode?.ObjectGuid ?? Guid.Empty;
            try
            {
                ILibraryDocumentationProvider provider = APEnvironment.ManagedLibraryMgr.DocumentationProvider;
                // An existing page is tried first; only when it returns null is one generated
                // under a lengthy operation.
                Uri uri = provider.TryGetLibraryDocumentation(_library.DisplayName, objectGuid, out _, out _)
                    ?? provider.GetLibraryDocumentation(_library.DisplayName, objectGuid, false, APEnvironment.Engine.StartLengthyOperation());
                // Tags are replaced by spaces, then runs of spaces and tabs collapse and the ends
                // are trimmed, while line breaks are kept. For example, "<p>Hello</p>\t<b>x</b>"
                // becomes " Hello \t x ", then " Hello x ", then "Hello x", shown below the file
                // path.
                _documentation.Text = uri == null || !File.Exists(uri.LocalPath) ? Strings.NoDocumentation
                    : uri.LocalPath + Environment.NewLine + Environment.NewLine + Regex.Replace(Regex.Replace(File.ReadAllText(uri.LocalPath), "<[^>]*>", " "), @"[ \t]+", " ").Trim();
            }
            catch (Exception ex)
            {
                // Any failure is shown in place of the documentation.
                _documentation.Text = ex.Message;
            }
        }

        /// <summary>
        /// The views show the selected object again, the variable selected in its inputs and outputs.
        /// </summary>
        internal void RefreshViews(string stVariable)
        {
            // The selection is kept; only the highlighted variable changes before the views are
            // rebuilt.
            _stVariable = stVariable;
            ShowDetails();
        }

        /// <summary>
        /// Selects the object in the navigator; false if the library shown does not hold it.
        /// </summary>
        internal bool SetSelectedObject(int nProjectHandle, Guid objectGuid)
        {
            // The first match in pre-order wins; selecting it raises AfterSelect with action
            // Unknown, so no navigation is recorded.
            TreeNode node = AllNodes(_navigator.Nodes).FirstOrDefault(n => ((ILibraryBrowserNode)n.Tag).ObjectGuid == objectGuid);
            if (node == null)
                return false;
            _navigator.SelectedNode = node;
            return true;
        }

        private class DoubleBufferedPanel : Panel
        {
            internal DoubleBufferedPanel()
            {
                // Double buffering reduces flicker when the painter redraws the preview.
                DoubleBuffered = true;
            }
        }

        private class NavigatorControlAdapter : INavigatorControl
        {
            private readonly TreeView _tree;

            internal NavigatorControlAdapter(TreeView tree)
            {
                _tree = tree;
            }

            public ISVNode[] SelectedSVNodes => new ISVNode[0];

            public Control Control => _tree;

            public Guid StructuredViewGuid => Guid.Empty;

            public void UpdateNodes(Guid[] objectGuids) { }
        }
    }
}
