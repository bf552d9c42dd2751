/*
 * Builds the whole category tree once, in the constructor. There is one node per category, and
 * each shown library is added under every known category it names; other libraries go under a
 * Miscellaneous node. Categories are then hung under their parents, and only roots with some
 * library below them are passed on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
    /// <summary>
    /// The libraries below their categories (a category below its parent category); libraries
    /// without a known category are under "Miscellaneous". Empty categories are left out.
    /// </summary>
    internal class CategoryViewLibraryBrowserTreeTableModel : AbstractLibraryBrowserTreeTableModel
    {
        internal CategoryViewLibraryBrowserTreeTableModel(FilterCallback filterCallback, BlacklistCallback blacklistCallback, Action beginUpdate, Action endUpdate)
            : base(filterCallback, blacklistCallback, beginUpdate, endUpdate)
        {
            IManagedLibraryManager mgr = APEnvironment.ManagedLibraryMgr;
            ILibraryCategory[] categories = mgr.GetAllLibraryCategories(false) ?? new ILibraryCategory[0];
            // Keyed by category id; a duplicate id makes ToDictionary throw.
            var nodes = categories.ToDictionary(c => c.Id, c => new LibraryBrowserTreeTableNode(c.DefaultName));
            var misc = new LibraryBrowserTreeTableNode(Strings.CategoryMiscellaneous);
            foreach (IManagedLibrary library in GetLibraries())
            {
                // Ids of categories that were not loaded are dropped: a library with ids A and X,
                // where only A is known, appears under A alone, and a library with only unknown
                // ids goes to Miscellaneous.
                Guid[] ids = (library.CategoryIds ?? new Guid[0]).Where(nodes.ContainsKey).ToArray();
                if (ids.Length == 0)
                    misc.Add(new LibraryBrowserTreeTableNode(library));
                foreach (Guid id in ids)
                    nodes[id].Add(new LibraryBrowserTreeTableNode(library));
            }
            var roots = new List<AbstractLibraryBrowserTreeTableNode>();
            foreach (ILibraryCategory category in categories.OrderBy(c => c.DefaultName, StringComparer.OrdinalIgnoreCase))
            {
                // Categories come in name order, so sub-categories follow a parent's libraries in
                // name order; a category whose parent is unknown becomes a root.
                if (category.ParentCategoryId != Guid.Empty && nodes.TryGetValue(category.ParentCategoryId, out LibraryBrowserTreeTableNode parent))
                    parent.Add(nodes[category.Id]);
                else
                    roots.Add(nodes[category.Id]);
            }
            if (misc.HasChildren)
                roots.Add(misc);
            SetRootNodes(roots.Where(HasLibraries));
        }

        private static bool HasLibraries(AbstractLibraryBrowserTreeTableNode node)
        {
            return node.LibraryDisplayName != null || node.Children.Any(HasLibraries);
        }
    }
}
