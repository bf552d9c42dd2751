// Stand-in for the IDE's tool strip text box (PELTELOR.ElreVia.Controls.Extensions) that fills the
// free width of its tool strip and shows a cue text while empty.
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Extensions
{
    public class ToolStripSpringTextBox : ToolStripTextBox
    {
        /// <summary>The text shown while the box is empty (the stand-in keeps it only).</summary>
        public string CueBannerText { get; set; }
    }
}
