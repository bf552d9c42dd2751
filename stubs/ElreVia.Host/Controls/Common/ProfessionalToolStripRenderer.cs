// Stand-in for the IDE's tool strip renderer (PELTELOR.ElreVia.Controls.Common): the Windows Forms
// professional renderer.
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Common
{
    public class ProfessionalToolStripRenderer : ToolStripProfessionalRenderer
    {
    }
}
