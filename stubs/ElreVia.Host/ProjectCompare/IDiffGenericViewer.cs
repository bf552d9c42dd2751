// Stand-in for the IDE's generic diff view (PELTELOR.ElreVia.ProjectCompare); declaration only.
namespace PELTELOR.ElreVia.ProjectCompare
{
    public interface IDiffGenericViewer : IEmbeddedDiffViewer
    {
        void Initialize(IDiffGenericContentProvider contentProvider, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties, string stLeftLabel, string stRightLabel);
    }
}
