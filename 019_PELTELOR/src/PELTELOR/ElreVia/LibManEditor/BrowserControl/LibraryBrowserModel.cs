/*
 * Builds a three-column tree-table model from ordered (library, repository) pairs. Without
 * grouping, each pair becomes a root row in the given order. With grouping, each library's
 * category IDs are resolved to default names through the library manager, and the library gets a
 * row under each distinct name, or under the Miscellaneous name if none resolves. Category rows
 * are created on first use and added as roots, sorted by name with case ignored. Nodes collects
 * every library row, including the copies under several categories, and is what the control
 * searches for selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.BrowserControl
{
    /// <summary>
    /// The libraries of the library browser as rows of title, version and company; grouped by
    /// category, each category a row with its libraries (a library of no category under
    /// "Miscellaneous", one of several categories under each).
    /// </summary>
    public class LibraryBrowserModel : AbstractTreeTableModel
    {
        internal LibraryBrowserModel(IEnumerable<KeyValuePair<IManagedLibrary, IManagedLibraryRepository>> libraries, bool bGroupByCategory)
        {
            // The three columns match GetValue: 0 is the row text, 1 is the version and 2 is the
            // company.
            UnderlyingModel.AddColumn(Strings.ColumnLibrary, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnVersion, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnCompany, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            if (!bGroupByCategory)
            {
                foreach (KeyValuePair<IManagedLibrary, IManagedLibraryRepository> library in libraries)
                    UnderlyingModel.AddRootNode(Add(null, library));
                // The return skips the category building below.
                return;
            }
            // Case-insensitive keys give one row to names that differ only in case and sort the
            // category roots alphabetically.
            var categories = new SortedDictionary<string, Node>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<IManagedLibrary, IManagedLibraryRepository> library in libraries)
            {
                // IDs whose category or default name cannot be resolved are dropped;
                // DefaultIfEmpty adds Miscellaneous only when no name is left.
                string[] names = (library.Key.CategoryIds ?? new Guid[0]).Select(id => APEnvironment.ManagedLibraryMgr.GetLibraryCategory(id)?.DefaultName)
                    .Where(n => n != null).DefaultIfEmpty(Strings.CategoryMiscellaneous).Distinct().ToArray();
                foreach (string stName in names)
                {
                    if (!categories.TryGetValue(stName, out Node category))
                        categories[stName] = category = new Node(null, stName, null, null);
                    Add(category, library);
                }
            }
            // Libraries within a category keep the order of the input, which the controller has
            // already sorted.
            foreach (Node category in categories.Values)
                UnderlyingModel.AddRootNode(category);
        }

        /// <summary>
        /// The rows of the libraries.
        /// </summary>
        internal List<Node> Nodes { get; } = new List<Node>();

        /// <summary>
        /// Creates a library row, attaches it to the parent unless it is a root, and records it in
        /// Nodes in every case.
        /// </summary>
        private Node Add(Node parent, KeyValuePair<IManagedLibrary, IManagedLibraryRepository> library)
        {
            var node = new Node(parent, library.Key.Title, library.Key, library.Value);
            parent?.Children.Add(node);
            Nodes.Add(node);
            return node;
        }

        /// <summary>
        /// A library, or a category (without a library) with its libraries.
        /// </summary>
        internal class Node : ITreeTableNode
        {
            internal Node(Node parent, string stText, IManagedLibrary library, IManagedLibraryRepository repository)
            {
                Parent = parent;
                Text = stText;
                Library = library;
                Repository = repository;
            }

            internal string Text { get; }

            internal IManagedLibrary Library { get; }

            internal IManagedLibraryRepository Repository { get; }

            internal List<Node> Children { get; } = new List<Node>();

            /// <summary>
            /// The icon shows the trust state, which may have changed; the list has no icons.
            /// </summary>
            internal void InvalidateIcon()
            {
            }

            public ITreeTableNode Parent { get; }
            public bool HasChildren => Children.Count > 0;
            public int ChildCount => Children.Count;
            public ITreeTableNode GetChild(int nIndex) => Children[nIndex];
            public int GetIndex(ITreeTableNode node) => Children.IndexOf(node as Node);
            public bool IsEditable(int nColumnIndex) => false;
            /// <summary>
            /// Editing is never offered, since IsEditable returns false for every column.
            /// </summary>
            public void SetValue(int nColumnIndex, object value) => throw new InvalidOperationException();
            /// <summary>
            /// The row order is fixed by the model, so swapping does nothing.
            /// </summary>
            public void SwapChildren(int nIndex1, int nIndex2) { }

            public object GetValue(int nColumnIndex)
            {
                switch (nColumnIndex)
                {
                    case 0: return Text;
                    // Category rows have no library, so their version and company cells are null.
                    case 1: return Library?.Version?.ToString();
                    // Column 2, like any other index beyond 1, shows the company.
                    default: return Library?.Company;
                }
            }
        }
    }
}
