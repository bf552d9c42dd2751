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
    /// The libraries of the repositories (or of one) as a list of title, version and company,
    /// filtered by the callbacks and the search text; it follows installs and uninstalls.
    /// </summary>
    public class LibraryBrowserControl : UserControl, ILibraryBrowserControl
    {
        private readonly TreeTableView _view = new TreeTableView { Dock = DockStyle.Fill, MultiSelect = true };
        private LibraryBrowserFilterCallback _filterCallback;
        private LibraryBrowserBlacklistCallback _blacklistCallback;
        private IManagedLibraryRepository _repositoryFilter;
        private string _stSearch = string.Empty;
        private string[] _libraryFilter;
        private bool _bSubscribed;

        public LibraryBrowserControl()
        {
            Controls.Add(_view);
            _view.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SelectionChanged;

        public void Initialize(bool bInsertMode, bool bEnableSimpleMode, Guid persistencyKey, LibraryBrowserFilterCallback filterCallback, LibraryBrowserBlacklistCallback blacklistCallback)
        {
            _filterCallback = filterCallback;
            _blacklistCallback = blacklistCallback;
            if (!_bSubscribed)
            {
                APEnvironment.ManagedLibraryMgr.Installed += OnRepositoryChanged;
                APEnvironment.ManagedLibraryMgr.Uninstalled += OnRepositoryChanged;
                _bSubscribed = true;
            }
            Refill();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _bSubscribed)
            {
                APEnvironment.ManagedLibraryMgr.Installed -= OnRepositoryChanged;
                APEnvironment.ManagedLibraryMgr.Uninstalled -= OnRepositoryChanged;
                _bSubscribed = false;
            }
            base.Dispose(disposing);
        }

        private void OnRepositoryChanged(object sender, GlobalManagedLibraryEventArgs e)
        {
            if (!IsDisposed)
                Refill();
        }

        private Model CurrentModel => _view.Model as Model;

        /// <summary>
        /// The libraries to show: of the repository filter (else all repositories), accepted by the
        /// callbacks, containing the search text and, if given, named in the library filter.
        /// </summary>
        private void Refill()
        {
            IManagedLibraryManager mgr = APEnvironment.ManagedLibraryMgr;
            IManagedLibraryRepository[] repositories = _repositoryFilter != null ? new[] { _repositoryFilter } : mgr.GetAllRepositories();
            var entries = new List<Node>();
            foreach (IManagedLibraryRepository repository in repositories)
            {
                foreach (IManagedLibrary library in mgr.GetAllLibraries(repository) ?? new IManagedLibrary[0])
                {
                    if (_filterCallback != null && !_filterCallback(library, mgr, true))
                        continue;
                    if (_blacklistCallback != null && !_blacklistCallback(library.DisplayName))
                        continue;
                    if (_stSearch.Length > 0 && library.DisplayName.IndexOf(_stSearch, StringComparison.OrdinalIgnoreCase) < 0)
                        continue;
                    if (_libraryFilter != null && !_libraryFilter.Contains(library.DisplayName, StringComparer.OrdinalIgnoreCase))
                        continue;
                    entries.Add(new Node(library, repository));
                }
            }
            IManagedLibrary[] selected = GetSelectedNodes().Select(n => n.Library).ToArray();
            _view.Model = new Model(entries.OrderBy(n => n.Library.Title, StringComparer.OrdinalIgnoreCase).ThenByDescending(n => n.Library.Version));
            Node toSelect = CurrentModel.Nodes.FirstOrDefault(n => selected.Any(l => SameLibrary(l, n.Library)));
            if (toSelect != null)
                _view.GetViewNode(toSelect).Selected = true;
        }

        private static bool SameLibrary(IManagedLibrary left, IManagedLibrary right)
        {
            return string.Equals(left.DisplayName, right.DisplayName, StringComparison.OrdinalIgnoreCase);
        }

        private IEnumerable<Node> GetSelectedNodes()
        {
            return _view.SelectedNodes.Select(v => _view.GetModelNode(v)).OfType<Node>();
        }

        public string[] SelectedDisplayNames => GetSelectedNodes().Select(n => n.Library.DisplayName).ToArray();

        public void GetSelectedLibraries(out IManagedLibrary[] libraries, out IManagedLibraryRepository[] repositories)
        {
            Node[] nodes = GetSelectedNodes().ToArray();
            libraries = nodes.Select(n => n.Library).ToArray();
            repositories = nodes.Select(n => n.Repository).ToArray();
        }

        public void GetDisplayedLibraries(out IManagedLibrary[] libraries, out IManagedLibraryRepository[] repositories)
        {
            Node[] nodes = CurrentModel?.Nodes.ToArray() ?? new Node[0];
            libraries = nodes.Select(n => n.Library).ToArray();
            repositories = nodes.Select(n => n.Repository).ToArray();
        }

        public void SetFulltextSearchString(string findWhat, string[] libraryFilter)
        {
            _stSearch = findWhat ?? string.Empty;
            _libraryFilter = libraryFilter;
            Refill();
        }

        /// <summary>
        /// Shows the libraries of one repository; null for all.
        /// </summary>
        public void SetRepositoryFilter(IManagedLibraryRepository repository)
        {
            _repositoryFilter = repository;
            Refill();
        }

        public void AddedOrRemovedLibraryRepository()
        {
            if (_repositoryFilter != null && !APEnvironment.ManagedLibraryMgr.GetAllRepositories().Contains(_repositoryFilter))
                _repositoryFilter = null;
            Refill();
        }

        /// <summary>
        /// A certificate was trusted: the states of the libraries are shown again.
        /// </summary>
        public void RaiseChanged(X509Certificate2 certificate)
        {
            Refill();
        }

        /// <summary>
        /// Selects the (first of the) libraries; the list selects one row at a time.
        /// </summary>
        public void SetSelectedLibraries(IManagedLibrary[] libraries, IManagedLibraryRepository[] repositories, bool bEnsureVisible)
        {
            _view.DeselectAll();
            for (int i = 0; i < libraries.Length; i++)
            {
                Node node = CurrentModel?.Nodes.FirstOrDefault(n => SameLibrary(n.Library, libraries[i]) && (repositories == null || n.Repository == repositories[i]));
                TreeTableViewNode viewNode = node != null ? _view.GetViewNode(node) : null;
                if (viewNode == null)
                    continue;
                viewNode.Selected = true;
                if (bEnsureVisible)
                    viewNode.EnsureVisible();
                break;
            }
        }

        internal Node FindNode(IManagedLibrary library)
        {
            return CurrentModel?.Nodes.FirstOrDefault(n => SameLibrary(n.Library, library));
        }

        public void Cancel()
        {
        }

        internal class Node : ITreeTableNode
        {
            internal Node(IManagedLibrary library, IManagedLibraryRepository repository)
            {
                Library = library;
                Repository = repository;
            }

            internal IManagedLibrary Library { get; }

            internal IManagedLibraryRepository Repository { get; }

            /// <summary>
            /// The icon shows the trust state, which may have changed; the list has no icons.
            /// </summary>
            internal void InvalidateIcon()
            {
            }

            public bool HasChildren => false;
            public int ChildCount => 0;
            public ITreeTableNode Parent => null;
            public ITreeTableNode GetChild(int nIndex) => throw new ArgumentOutOfRangeException(nameof(nIndex));
            public int GetIndex(ITreeTableNode node) => -1;
            public bool IsEditable(int nColumnIndex) => false;
            public void SetValue(int nColumnIndex, object value) => throw new InvalidOperationException();
            public void SwapChildren(int nIndex1, int nIndex2) { }

            public object GetValue(int nColumnIndex)
            {
                switch (nColumnIndex)
                {
                    case 0: return Library.Title;
                    case 1: return Library.Version?.ToString();
                    default: return Library.Company;
                }
            }
        }

        private class Model : AbstractTreeTableModel
        {
            internal Model(IEnumerable<Node> nodes)
            {
                UnderlyingModel.AddColumn(Strings.ColumnLibrary, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
                UnderlyingModel.AddColumn(Strings.ColumnVersion, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
                UnderlyingModel.AddColumn(Strings.ColumnCompany, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
                Nodes = nodes.ToList();
                foreach (Node node in Nodes)
                    UnderlyingModel.AddRootNode(node);
            }

            internal List<Node> Nodes { get; }
        }
    }
}
