/*
 * Builds the summary tree from the library manager's nodes. It walks every node recursively and
 * groups the nodes by library name into one top-level row per library, sorted by name. Each
 * visited node also gets its own child row under its library, named by the node's parent and
 * carrying the full path. Library rows show how many nodes they collected, and place rows show
 * their path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibraryFinder
{
    /// <summary>
    /// Where each library of a library manager is used: one row per library (by name), below it
    /// one row per place, named by the library that references it (or the library manager itself).
    /// </summary>
    internal class LibraryFinderTreeTableModel : AbstractTreeTableModel
    {
        internal LibraryFinderTreeTableModel(IEnumerable<ILibManNode> rootNodes)
        {
            UnderlyingModel.AddColumn(Strings.ColumnLibrary, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnUsedBy, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            // The case-insensitive sorted dictionary merges "Util" and "util" into one row and
            // keeps the rows in alphabetical order.
            var libraries = new SortedDictionary<string, LibraryFinderTreeTableNode>(StringComparer.OrdinalIgnoreCase);
            foreach (ILibManNode node in rootNodes)
                Collect(node, libraries);
            foreach (LibraryFinderTreeTableNode library in libraries.Values)
                UnderlyingModel.AddRootNode(library);
        }

        /// <summary>
        /// The managed library's display name is preferred; the item name is used only for an
        /// ILibManNode3.
        /// </summary>
        private static string NameOf(ILibManNode node) => node.ManagedLibrary?.DisplayName ?? (node as ILibManNode3)?.Item?.Name;

        /// <summary>
        /// The walk is depth-first and parent before children, and every node visited adds one
        /// place row.
        /// </summary>
        private static void Collect(ILibManNode node, SortedDictionary<string, LibraryFinderTreeTableNode> libraries)
        {
            string stName = NameOf(node);
            if (!libraries.TryGetValue(stName, out LibraryFinderTreeTableNode library))
                libraries[stName] = library = new LibraryFinderTreeTableNode(null, stName, null);
            var path = new List<string>();
            // Insert(0) reverses the upward walk into a top-down path, e.g. C under B under A
            // gives [A, B].
            for (ILibManNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                path.Insert(0, NameOf(parent));
            // In that example the place is named B with detail "A > B > C"; a top-level node has
            // an empty path, so it is named as the library manager itself and its detail is just
            // its own name.
            var place = new LibraryFinderTreeTableNode(library, path.Count > 0 ? path.Last() : Strings.LibraryManagerItself, string.Join(" > ", path.Concat(new[] { stName })));
            place.LibManNodes.Add(node);
            // The library row collects every node too, so its count equals the number of its place
            // rows.
            library.LibManNodes.Add(node);
            foreach (ILibManNode child in node.ChildNodes)
                Collect(child, libraries);
        }
    }
}
