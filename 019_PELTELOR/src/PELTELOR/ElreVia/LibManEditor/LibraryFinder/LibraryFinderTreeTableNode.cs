using System.Collections.Generic;
using PELTELOR.ElreVia.LibManEditor.LibraryParameters;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibraryFinder
{
    /// <summary>
    /// A row of the summary: a library with the number of places it is used (its children are
    /// those places), or one place: the library that references it and the path to it.
    /// </summary>
    internal class LibraryFinderTreeTableNode : AbstractTreeTableNode
    {
        private readonly string _stName;
        private readonly string _stDetail;

        internal LibraryFinderTreeTableNode(LibraryFinderTreeTableNode parent, string stName, string stDetail)
            : base(parent)
        {
            _stName = stName;
            _stDetail = stDetail;
        }

        /// <summary>
        /// The nodes of the library manager that the row stands for.
        /// </summary>
        internal List<ILibManNode> LibManNodes { get; } = new List<ILibManNode>();

        public override object GetValue(int nColumnIndex)
        {
            if (nColumnIndex == 0)
                return _stName;
            return _stDetail ?? LibManNodes.Count.ToString();
        }
    }
}
