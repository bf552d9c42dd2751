// Stand-in for the IDE's project compare (PELTELOR.ElreVia.ProjectCompare): makes the diff view for
// objects of a type; declaration only.
using System;

namespace PELTELOR.ElreVia.ProjectCompare
{
    public interface IEmbeddedDiffViewerFactory
    {
        bool AcceptsObjectType(Type objectType, Type[] embeddedObjectTypes);
        IEmbeddedDiffViewer Create(int nLeftProjectHandle, Guid leftObjectGuid, int nRightProjectHandle, Guid rightObjectGuid,
            bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel);
    }
}
