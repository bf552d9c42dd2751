/*
 * Tree table node that also exposes a library profile entry.
 */
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor
{
    internal interface IProfileEntryNode : ITreeTableNode
    {
        PELTELOR.ElreVia.LibManObject.ILibraryProfileEntry Entry { get; }
    }
}
