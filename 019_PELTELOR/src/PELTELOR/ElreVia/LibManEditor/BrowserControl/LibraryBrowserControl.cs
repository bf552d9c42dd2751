/*
 * Hosts a tree-table view below a toolbar that has a group-by-category toggle, an expert-mode
 * toggle and a company drop-down. Each change the user makes on the toolbar goes to the
 * LibraryBrowserController that the control creates. The controller calls back through the
 * ILibraryBrowserModelListener methods to set the toolbar items and to hand over a new
 * LibraryBrowserModel. While such a call is setting an item, the _bShowing flag keeps that item's
 * change event from going back to the controller. Selection is read from the view and written to
 * it by matching model nodes, comparing libraries by display name with case ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.BrowserControl
{
    /// <summary>
    /// The libraries of the repositories (or of one) as a list of title, version and company, or
    /// grouped by category; with a choice of the company and, in simple mode, of all versions (expert
    /// mode). What it shows is decided by its controller.
    /// </summary>
    public class LibraryBrowserControl : UserControl, ILibraryBrowserControl, ILibraryBrowserModelListener
    {
        /// <summary>
        /// MultiSelect lets GetSelectedLibraries return several rows, but SetSelectedLibraries
        /// selects at most one.
        /// </summary>
        private readonly TreeTableView _view = new TreeTableView { Dock = DockStyle.Fill, MultiSelect = true };
        private readonly ToolStrip _toolStrip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        private readonly ToolStripButton _groupByCategoryButton = new ToolStripButton(Strings.GroupByCategory) { CheckOnClick = true };
        private readonly ToolStripButton _expertModeButton = new ToolStripButton(Strings.ExpertMode) { CheckOnClick = true };
        private readonly ToolStripComboBox _companyComboBox = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly LibraryBrowserController _controller;
        /// <summary>
        /// True only while Showing runs a controller-driven update, so the toolbar handlers ignore
        /// the events raised by that update instead of feeding the controller's own value back to
        /// it.
        /// </summary>
        private bool _bShowing;

        public LibraryBrowserControl()
        {
            _toolStrip.Items.AddRange(new ToolStripItem[] { _groupByCategoryButton, _expertModeButton, _companyComboBox });
            Controls.Add(_view);
            // The strip is added after the fill view, so the top-docked strip takes its space
            // first and the view fills what is left.
            Controls.Add(_toolStrip);
            // Nothing is shown until Initialize is called, because only the controller's
            // Initialize triggers the first Refill.
            _controller = new LibraryBrowserController(this);
            _view.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
            _groupByCategoryButton.CheckedChanged += (s, e) => { if (!_bShowing) _controller.GroupByCategoryChanged(_groupByCategoryButton.Checked); };
            _expertModeButton.CheckedChanged += (s, e) => { if (!_bShowing) _controller.ExpertModeChanged(_expertModeButton.Checked); };
            // The index goes along with the text because the controller treats index 0, the
            // all-companies entry, as no company filter.
            _companyComboBox.SelectedIndexChanged += (s, e) => { if (!_bShowing) _controller.CompanyChanged((string)_companyComboBox.SelectedItem, _companyComboBox.SelectedIndex); };
        }

        public event EventHandler SelectionChanged;

        public void Initialize(bool bInsertMode, bool bEnableSimpleMode, Guid persistencyKey, LibraryBrowserFilterCallback filterCallback, LibraryBrowserBlacklistCallback blacklistCallback)
        {
            _controller.Initialize(bInsertMode, bEnableSimpleMode, persistencyKey, filterCallback, blacklistCallback);
        }

        protected override void Dispose(bool disposing)
        {
            // The controller unsubscribes from the library manager's install and uninstall events
            // here; without this step it would go on refilling a destroyed control.
            if (disposing)
                _controller.PresentationLayerDestroyed();
            base.Dispose(disposing);
        }

        #region ILibraryBrowserModelListener

        /// <summary>
        /// Only the expert-mode position has an effect; any other position is ignored.
        /// </summary>
        public void SetVisible(EEditorPosition eEditorPosition, bool bVisible)
        {
            if (eEditorPosition == EEditorPosition.ExpertMode)
                _expertModeButton.Visible = bVisible;
        }

        public void ShowGroupByCategory(bool bGroupByCategory) => Showing(() => _groupByCategoryButton.Checked = bGroupByCategory);

        public void ShowExpertMode(bool bExpertMode) => Showing(() => _expertModeButton.Checked = bExpertMode);

        /// <summary>
        /// Clearing the items, adding them and setting SelectedIndex all happen inside Showing, so
        /// none of the index changes they raise reach CompanyChanged.
        /// </summary>
        public void ShowCompanies(IEnumerable<string> companies, int iIndexToSelect) => Showing(() =>
        {
            _companyComboBox.Items.Clear();
            _companyComboBox.Items.AddRange(companies.Cast<object>().ToArray());
            _companyComboBox.SelectedIndex = iIndexToSelect;
        });

        public void ShowTableModel(LibraryBrowserModel model)
        {
            _view.Model = model;
            // Expanding everything makes the libraries under each category row visible at once.
            _view.ExpandAll();
        }

        /// <summary>
        /// The libraries selected before stay selected where they are shown after the action.
        /// </summary>
        public void UpdateLibrarySelection(GenericLibrarySelectionModifyingAction action, bool bShowWaitCursor = true)
        {
            // The previous cursor is kept so that the finally block can restore it even if the
            // action throws.
            Cursor cursor = Cursor;
            if (bShowWaitCursor)
                Cursor = Cursors.WaitCursor;
            try
            {
                // The selection is captured before the action because the action replaces the
                // model with new node objects; afterwards it is found again by display name and
                // repository.
                GetSelectedLibraries(out IManagedLibrary[] libraries, out IManagedLibraryRepository[] repositories);
                action();
                // Passing false means restoring the selection does not scroll the view.
                SetSelectedLibraries(libraries, repositories, false);
            }
            finally
            {
                Cursor = cursor;
            }
        }

        private void Showing(Action show)
        {
            _bShowing = true;
            try
            {
                show();
            }
            finally
            {
                _bShowing = false;
            }
        }

        #endregion

        private LibraryBrowserModel CurrentModel => _view.Model as LibraryBrowserModel;

        private static bool SameLibrary(IManagedLibrary left, IManagedLibrary right)
        {
            return string.Equals(left.DisplayName, right.DisplayName, StringComparison.OrdinalIgnoreCase);
        }

        private IEnumerable<LibraryBrowserModel.Node> GetSelectedNodes()
        {
            // Category rows have no library, so they are dropped here; a selection made only of
            // category rows gives empty results.
            return _view.SelectedNodes.Select(v => _view.GetModelNode(v)).OfType<LibraryBrowserModel.Node>().Where(n => n.Library != null);
        }

        public string[] SelectedDisplayNames => GetSelectedNodes().Select(n => n.Library.DisplayName).ToArray();

        /// <summary>
        /// Both arrays run parallel: repositories[i] is the repository in which libraries[i] is
        /// shown.
        /// </summary>
        public void GetSelectedLibraries(out IManagedLibrary[] libraries, out IManagedLibraryRepository[] repositories)
        {
            LibraryBrowserModel.Node[] nodes = GetSelectedNodes().ToArray();
            libraries = nodes.Select(n => n.Library).ToArray();
            repositories = nodes.Select(n => n.Repository).ToArray();
        }

        public void GetDisplayedLibraries(out IManagedLibrary[] libraries, out IManagedLibraryRepository[] repositories)
        {
            // With grouping, a library can have a row under several categories; GroupBy keeps the
            // first node of each distinct library, so each library is returned once. Without a
            // model, both arrays are empty.
            LibraryBrowserModel.Node[] nodes = CurrentModel?.Nodes.GroupBy(n => n.Library).Select(g => g.First()).ToArray() ?? new LibraryBrowserModel.Node[0];
            libraries = nodes.Select(n => n.Library).ToArray();
            repositories = nodes.Select(n => n.Repository).ToArray();
        }

        public void SetFulltextSearchString(string findWhat, string[] libraryFilter)
        {
            _controller.SetSearch(findWhat, libraryFilter);
        }

        /// <summary>
        /// Shows the libraries of one repository; null for all.
        /// </summary>
        public void SetRepositoryFilter(IManagedLibraryRepository repository)
        {
            _controller.RepositoryFilterChanged(repository);
        }

        public void AddedOrRemovedLibraryRepository()
        {
            _controller.AddedOrRemovedLibraryRepository();
        }

        /// <summary>
        /// A certificate was trusted: the states of the libraries are shown again.
        /// </summary>
        public void RaiseChanged(X509Certificate2 certificate)
        {
            // The certificate itself is not used; a full refill rebuilds every row and its state.
            _controller.Refill();
        }

        /// <summary>
        /// Selects the (first of the) libraries; the list selects one row at a time.
        /// </summary>
        public void SetSelectedLibraries(IManagedLibrary[] libraries, IManagedLibraryRepository[] repositories, bool bEnsureVisible)
        {
            // With libraries [A, B] and repositories null, if A is not shown it is skipped and B
            // is selected; the break stops the loop after the first row found. A null repositories
            // array matches any repository; otherwise it must run parallel to libraries.
            _view.DeselectAll();
            for (int i = 0; i < libraries.Length; i++)
            {
                LibraryBrowserModel.Node node = CurrentModel?.Nodes.FirstOrDefault(n => SameLibrary(n.Library, libraries[i]) && (repositories == null || n.Repository == repositories[i]));
                TreeTableViewNode viewNode = node != null ? _view.GetViewNode(node) : null;
                if (viewNode == null)
                    continue;
                viewNode.Selected = true;
                if (bEnsureVisible)
                    viewNode.EnsureVisible();
                break;
            }
        }

        internal LibraryBrowserModel.Node FindNode(IManagedLibrary library)
        {
            // This returns the first match by display name, which may be the row under the first
            // category when grouping is on.
            return CurrentModel?.Nodes.FirstOrDefault(n => SameLibrary(n.Library, library));
        }

        public void Cancel()
        {
        }
    }
}
