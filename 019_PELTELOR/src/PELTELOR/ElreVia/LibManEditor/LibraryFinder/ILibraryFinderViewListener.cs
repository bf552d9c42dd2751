/*
 * Finder listener initialized with root nodes and a consumer; it takes node selections and a
 * request to show occurrences.
 */
using System.Collections.Generic;

using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibraryFinder
{
    internal interface ILibraryFinderViewListener
    {
        void Initialize(IEnumerable<ILibManNode> rootNodes, ILibraryFinderConsumer consumer);

        void NodeSelected(LibraryFinderTreeTableNode node);

        void ShowOccurrences();
    }
}
