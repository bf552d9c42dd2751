/*
 * Holds the browser's filter state and rebuilds its content. Each setter stores its value and
 * calls Refill. Refill collects (library, repository) pairs, refreshes the company list, and hands
 * a new LibraryBrowserModel to the listener inside UpdateLibrarySelection so that the selection
 * survives. Initialize must come first: it sets the callbacks and the key, restores grouping and
 * expert mode from OptionsHelper.LibraryBrowserModes, updates the toolbar, and subscribes once to
 * install and uninstall events, which PresentationLayerDestroyed removes again. Each mode change
 * is written back to that dictionary under the persistency key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.BrowserControl
{
    /// <summary>
    /// Decides which libraries the library browser shows: those of the repository filter (else of
    /// all repositories) that the callbacks accept, that contain the search text and, if given, are
    /// named in the library filter; of the company chosen; all versions in expert mode, else the
    /// newest of each library (without simple mode it is always expert mode). Grouping and expert
    /// mode are kept per persistency key for the run. It follows installs and uninstalls.
    /// </summary>
    internal class LibraryBrowserController : ILibraryBrowserViewListener
    {
        private readonly ILibraryBrowserModelListener _modelListener;
        private LibraryBrowserFilterCallback _filterCallback;
        private LibraryBrowserBlacklistCallback _blacklistCallback;
        private IManagedLibraryRepository _repositoryFilter;
        private Guid _persistencyKey;
        private bool _bSubscribed;
        private bool _bGroupByCategory;
        /// <summary>
        /// Starts in expert mode, showing all versions, until stored modes say otherwise.
        /// </summary>
        private bool _bExpertMode = true;
        /// <summary>
        /// Null means all companies.
        /// </summary>
        private string _stCompany;
        private string _stSearch = string.Empty;
        /// <summary>
        /// Null means no library-name filter; an empty array would let no library through.
        /// </summary>
        private string[] _libraryFilter;

        internal LibraryBrowserController(ILibraryBrowserModelListener modelListener)
        {
            _modelListener = modelListener;
        }

        internal IManagedLibraryRepository RepositoryFilter => _repositoryFilter;

        public void Initialize(bool bInsertMode, bool bEnableSimpleMode, Guid persistencyKey, LibraryBrowserFilterCallback filterCallback, LibraryBrowserBlacklistCallback blacklistCallback)
        {
            _filterCallback = filterCallback;
            _blacklistCallback = blacklistCallback;
            _persistencyKey = persistencyKey;
            if (OptionsHelper.LibraryBrowserModes.TryGetValue(persistencyKey, out Tuple<bool, bool> modes))
            {
                _bGroupByCategory = modes.Item1;
                // Without simple mode, expert mode is forced on: stored (true, false) with simple
                // mode disabled gives grouping on and expert mode on. When no modes are stored,
                // both fields keep their current values.
                _bExpertMode = modes.Item2 || !bEnableSimpleMode;
            }
            _modelListener.SetVisible(EEditorPosition.ExpertMode, bEnableSimpleMode);
            _modelListener.ShowGroupByCategory(_bGroupByCategory);
            _modelListener.ShowExpertMode(_bExpertMode);
            // The flag keeps a repeated Initialize from subscribing the handlers a second time.
            if (!_bSubscribed)
            {
                APEnvironment.ManagedLibraryMgr.Installed += OnRepositoryChanged;
                APEnvironment.ManagedLibraryMgr.Uninstalled += OnRepositoryChanged;
                _bSubscribed = true;
            }
            Refill();
        }

        public void PresentationLayerDestroyed()
        {
            // A second call, or a call made without Initialize, returns here.
            if (!_bSubscribed)
                return;
            APEnvironment.ManagedLibraryMgr.Installed -= OnRepositoryChanged;
            APEnvironment.ManagedLibraryMgr.Uninstalled -= OnRepositoryChanged;
            _bSubscribed = false;
        }

        private void OnRepositoryChanged(object sender, GlobalManagedLibraryEventArgs e)
        {
            Refill();
        }

        public void GroupByCategoryChanged(bool bGroupByCategory)
        {
            _bGroupByCategory = bGroupByCategory;
            // The tuple order is (grouping, expert mode), matching how Initialize reads Item1 and
            // Item2.
            OptionsHelper.LibraryBrowserModes[_persistencyKey] = Tuple.Create(_bGroupByCategory, _bExpertMode);
            Refill();
        }

        public void ExpertModeChanged(bool bExpertMode)
        {
            _bExpertMode = bExpertMode;
            OptionsHelper.LibraryBrowserModes[_persistencyKey] = Tuple.Create(_bGroupByCategory, _bExpertMode);
            Refill();
        }

        public void CompanyChanged(string stCompany, int iSelectedIndex)
        {
            // Index 0 is the all-companies entry that Refill puts first, so it clears the company
            // filter.
            _stCompany = iSelectedIndex > 0 ? stCompany : null;
            Refill();
        }

        public void RepositoryFilterChanged(IManagedLibraryRepository repositoryFilter)
        {
            _repositoryFilter = repositoryFilter;
            Refill();
        }

        internal void SetSearch(string stSearch, string[] libraryFilter)
        {
            _stSearch = stSearch ?? string.Empty;
            _libraryFilter = libraryFilter;
            Refill();
        }

        /// <summary>
        /// A repository was added or removed: a filter on a repository that is gone is dropped.
        /// </summary>
        internal void AddedOrRemovedLibraryRepository()
        {
            // Contains relies on the equality of the repository objects; a filter on a repository
            // that is no longer listed falls back to all repositories.
            if (_repositoryFilter != null && !APEnvironment.ManagedLibraryMgr.GetAllRepositories().Contains(_repositoryFilter))
                _repositoryFilter = null;
            Refill();
        }

        internal void Refill()
        {
            IManagedLibraryManager mgr = APEnvironment.ManagedLibraryMgr;
            IManagedLibraryRepository[] repositories = _repositoryFilter != null ? new[] { _repositoryFilter } : mgr.GetAllRepositories();
            var entries = new List<KeyValuePair<IManagedLibrary, IManagedLibraryRepository>>();
            foreach (IManagedLibraryRepository repository in repositories)
            {
                // A null library list from the manager is treated as an empty repository.
                foreach (IManagedLibrary library in mgr.GetAllLibraries(repository) ?? new IManagedLibrary[0])
                {
                    // A library is dropped when the filter callback, which is given the current
                    // expert mode, returns false, or when the blacklist callback returns false for
                    // its display name.
                    if (_filterCallback != null && !_filterCallback(library, mgr, _bExpertMode))
                        continue;
                    if (_blacklistCallback != null && !_blacklistCallback(library.DisplayName))
                        continue;
                    // The search is a substring match on the display name with case ignored; an
                    // empty search matches everything.
                    if (_stSearch.Length > 0 && library.DisplayName.IndexOf(_stSearch, StringComparison.OrdinalIgnoreCase) < 0)
                        continue;
                    if (_libraryFilter != null && !_libraryFilter.Contains(library.DisplayName, StringComparer.OrdinalIgnoreCase))
                        continue;
                    entries.Add(new KeyValuePair<IManagedLibrary, IManagedLibraryRepository>(library, repository));
                }
            }
            // Companies are taken from the entries before the company filter is applied, so the
            // drop-down lists every company the other filters allow. A null company counts as an
            // empty string, and the list is sorted with case ignored.
            string[] companies = entries.Select(e => e.Key.Company ?? string.Empty).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(c => c, StringComparer.OrdinalIgnoreCase).ToArray();
            // If the chosen company no longer appears, the filter falls back to all companies.
            if (_stCompany != null && !companies.Contains(_stCompany, StringComparer.OrdinalIgnoreCase))
                _stCompany = null;
            // One is added to the index because the all-companies entry takes index 0: with
            // companies ["A", "B"] and a chosen "b", FindIndex gives 1 and the entry selected is
            // 2.
            _modelListener.ShowCompanies(new[] { Strings.AllCompanies }.Concat(companies), _stCompany == null ? 0 : Array.FindIndex(companies, c => string.Equals(c, _stCompany, StringComparison.OrdinalIgnoreCase)) + 1);
            IEnumerable<KeyValuePair<IManagedLibrary, IManagedLibraryRepository>> shown = entries
                .Where(e => _stCompany == null || string.Equals(e.Key.Company ?? string.Empty, _stCompany, StringComparison.OrdinalIgnoreCase))
                .OrderBy(e => e.Key.Title, StringComparer.OrdinalIgnoreCase).ThenByDescending(e => e.Key.Version);
            // Entries are sorted by title and then by descending version, so the first of each
            // title-and-company group is its greatest version. For example, Util 1.0 and Util 2.0
            // from the same company leave only 2.0. The key is lowercased, so case does not split
            // groups.
            if (!_bExpertMode)
                shown = shown.GroupBy(e => (e.Key.Title + "|" + e.Key.Company).ToLowerInvariant()).Select(g => g.First());
            var model = new LibraryBrowserModel(shown.ToList(), _bGroupByCategory);
            // The model is built first and swapped in inside UpdateLibrarySelection, which keeps
            // the previous selection and shows the wait cursor.
            _modelListener.UpdateLibrarySelection(() => _modelListener.ShowTableModel(model));
        }
    }
}
