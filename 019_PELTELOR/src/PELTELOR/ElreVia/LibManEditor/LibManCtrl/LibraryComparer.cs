using System;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// Compares the libraries of the tree nodes.
    /// </summary>
    internal static class LibraryComparer
    {
        /// <summary>
        /// The library of the node stands again at one of its ancestors (a cyclic dependency).
        /// </summary>
        internal static bool IsLibOwnAncestor(LibraryTreeNode node)
        {
            string stName = node.Item?.Name;
            if (stName == null)
                return false;
            for (LibraryTreeNode ancestor = node.Parent as LibraryTreeNode; ancestor != null; ancestor = ancestor.Parent as LibraryTreeNode)
            {
                if (string.Equals(ancestor.Item?.Name, stName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
