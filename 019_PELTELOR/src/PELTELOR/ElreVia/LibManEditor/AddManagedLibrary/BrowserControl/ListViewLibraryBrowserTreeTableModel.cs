/*
 * Builds a flat library list for the browser. The constructor keeps the icon provider, passes the
 * callbacks and update actions to the base class, then adds one root node for each library that
 * GetLibraries returns.
 */
using System;
using System.Linq;
using PELTELOR.ElreVia.LibManEditor.LibraryRepository;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
    /// <summary>
    /// The libraries as one list.
    /// </summary>
    internal class ListViewLibraryBrowserTreeTableModel : AbstractLibraryBrowserTreeTableModel
    {
        private readonly LibraryIconProvider _iconProvider;

        internal ListViewLibraryBrowserTreeTableModel(LibraryIconProvider iconProvider, FilterCallback filterCallback, BlacklistCallback blacklistCallback, Action beginUpdate, Action endUpdate)
            : base(filterCallback, blacklistCallback, beginUpdate, endUpdate)
        {
            _iconProvider = iconProvider;
            // This runs after the base constructor, so the base class already holds the callbacks
            // when GetLibraries is called.
            SetRootNodes(GetLibraries().Select(l => new LibraryBrowserTreeTableNode(l)));
        }
    }
}
