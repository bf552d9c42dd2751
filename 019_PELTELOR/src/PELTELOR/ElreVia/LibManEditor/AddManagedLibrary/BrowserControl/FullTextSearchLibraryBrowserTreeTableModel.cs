/*
 * Rebuilds the result tree on each SetSearchString call from the libraries the base model lets
 * through. A library is an exact match when the single search word equals its title, and a partial
 * match when every word occurs somewhere in its title and company. Otherwise it matches through
 * its objects when some visible object name in its browser tree contains every word; those objects
 * become child rows. Results are ordered by match type, descending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
    /// <summary>
    /// The libraries whose title, company or objects contain all words of the search text; a
    /// library whose title matches exactly comes first, then partial matches, then libraries that
    /// match only by their objects (shown below the library).
    /// </summary>
    internal class FullTextSearchLibraryBrowserTreeTableModel : AbstractLibraryBrowserTreeTableModel
    {
        private readonly Form _owner;
        /// <summary>
        /// Created on the first non-empty search and reused for later ones.
        /// </summary>
        private ILibraryBrowser _browser;

        internal FullTextSearchLibraryBrowserTreeTableModel(Form owner, FilterCallback filterCallback, BlacklistCallback blacklistCallback, Action beginUpdate, Action endUpdate)
            : base(filterCallback, blacklistCallback, beginUpdate, endUpdate)
        {
            _owner = owner;
        }

        internal string SearchString { get; private set; }

        internal void SetSearchString(string stSearch)
        {
            SearchString = stSearch ?? string.Empty;
            // Empty entries are removed, so a blank or whitespace-only search gives no words and
            // clears the tree.
            string[] words = SearchString.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var matches = new List<KeyValuePair<FullTextSearchMatchType, LibraryBrowserTreeTableNode>>();
            if (words.Length > 0)
            {
                IManagedLibrary[] libraries = GetLibraries().ToArray();
                if (_browser == null)
                    _browser = APEnvironment.ManagedLibraryMgr.GetLibraryBrowser(null, false);
                foreach (IManagedLibrary library in libraries)
                {
                    var node = new LibraryBrowserTreeTableNode(library);
                    if (words.Length == 1 && string.Equals(words[0], library.Title, StringComparison.OrdinalIgnoreCase))
                    {
                        matches.Add(new KeyValuePair<FullTextSearchMatchType, LibraryBrowserTreeTableNode>(FullTextSearchMatchType.Exact, node));
                        continue;
                    }
                    // Words may be split over title and company, and each is a case-insensitive
                    // substring: title "Util" with company "Standard" matches "til stand".
                    string stText = library.Title + " " + library.Company;
                    if (words.All(w => Contains(stText, w)))
                    {
                        matches.Add(new KeyValuePair<FullTextSearchMatchType, LibraryBrowserTreeTableNode>(FullTextSearchMatchType.Partial, node));
                        continue;
                    }
                    // Every word must occur in the same object name; hidden nodes are not listed,
                    // but their descendants are still searched.
                    foreach (ILibraryBrowserNode found in AllNodes(_browser.GetNodes(library)).Where(n => !n.IsHidden && words.All(w => Contains(n.Name, w))))
                        node.Add(new LibraryBrowserTreeTableNode(library, found.Name, found.ObjectGuid));
                    if (node.HasChildren)
                        matches.Add(new KeyValuePair<FullTextSearchMatchType, LibraryBrowserTreeTableNode>(FullTextSearchMatchType.Comment, node));
                }
            }
            // OrderByDescending is stable, so within one match type the libraries keep the title
            // and newest-first order of GetLibraries.
            SetRootNodes(matches.OrderByDescending(m => m.Key).Select(m => m.Value));
        }

        private static bool Contains(string stText, string stWord)
        {
            return stText != null && stText.IndexOf(stWord, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static IEnumerable<ILibraryBrowserNode> AllNodes(IEnumerable<ILibraryBrowserNode> nodes)
        {
            // A null list yields nothing, which also ends the recursion for a node whose Nodes is
            // null.
            if (nodes == null)
                yield break;
            foreach (ILibraryBrowserNode node in nodes)
            {
                yield return node;
                foreach (ILibraryBrowserNode child in AllNodes(node.Nodes))
                    yield return child;
            }
        }
    }
}
