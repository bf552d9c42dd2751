// Stand-in for the IDE's wizard page control (PELTELOR.ElreVia.ControlsContrib.Controls): a panel
// with the caption that the wizard shows above it.
using System.Windows.Forms;

namespace PELTELOR.ElreVia.ControlsContrib.Controls
{
    public class WizardPage : Panel
    {
        public string CaptionTitle { get; set; }

        /// <summary>A full page hides the wizard's header (title and picture).</summary>
        public bool FullPage { get; set; }

        public bool Selected { get; set; }
    }
}
