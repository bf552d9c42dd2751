namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// A node that groups libraries in the tree (the stand-in tree has no groups).
    /// </summary>
    internal abstract class GroupingNode : LibraryTreeNode
    {
        protected GroupingNode(LibraryTreeModel model)
            : base(model, null)
        {
        }

        /// <summary>
        /// The search for occurrences looks into the libraries of the group.
        /// </summary>
        internal abstract bool ConsiderChildNodesInLibraryFinderConsumer { get; }
    }
}
