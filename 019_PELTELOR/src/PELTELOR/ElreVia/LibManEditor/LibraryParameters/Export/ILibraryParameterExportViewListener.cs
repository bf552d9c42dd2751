/*
 * Export listener initialized with the root tree table nodes.
 */
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters.Export
{
    internal interface ILibraryParameterExportViewListener
    {
        void Initialize(IEnumerable<AbstractTreeTableNode> rootNodes);
    }
}
