// Stand-in for the IDE's project compare (PELTELOR.ElreVia.ProjectCompare): the view that shows the
// differences of two objects; declaration only.
using System.Windows.Forms;

namespace PELTELOR.ElreVia.ProjectCompare
{
    public interface IEmbeddedDiffViewer
    {
        Control Control { get; }
    }
}
