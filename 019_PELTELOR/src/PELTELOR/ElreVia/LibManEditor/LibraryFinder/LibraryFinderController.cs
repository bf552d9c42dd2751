/*
 * Builds the summary's table model from the root nodes and records the selected row, enabling the
 * show-occurrences position only while a row is selected. ShowOccurrences passes that row's
 * library manager nodes to the consumer set by Initialize.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibraryFinder
{
    /// <summary>
    /// The summary of a library manager: where each library is used; the places of the selected
    /// row are shown by the consumer.
    /// </summary>
    internal class LibraryFinderController : ILibraryFinderViewListener
    {
        private readonly ILibraryFinderModelListener _modelListener;
        private ILibraryFinderConsumer _consumer;
        private LibraryFinderTreeTableNode _selectedNode;

        internal LibraryFinderController(ILibraryFinderModelListener modelListener)
        {
            _modelListener = modelListener;
        }

        public void Initialize(IEnumerable<ILibManNode> rootNodes, ILibraryFinderConsumer consumer)
        {
            _consumer = consumer;
            _modelListener.SetTableModel(new LibraryFinderTreeTableModel(rootNodes));
            // Clears any earlier selection, so the show-occurrences position starts disabled after
            // each Initialize.
            NodeSelected(null);
        }

        public void NodeSelected(LibraryFinderTreeTableNode node)
        {
            _selectedNode = node;
            _modelListener.SetEnabled(EEditorPosition.ShowOccurrences, node != null);
        }

        public void ShowOccurrences()
        {
            // With no row selected there is nothing to show, so the call does nothing.
            if (_selectedNode != null)
                _consumer.ShowOccurrences(_selectedNode.LibManNodes);
        }
    }
}
