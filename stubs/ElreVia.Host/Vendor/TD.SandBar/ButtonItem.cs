// Stand-in for the vendor toolbar library TD.SandBar: a toolbar button.
using System.Windows.Forms;

namespace TD.SandBar
{
    public class ButtonItem : ToolbarItemBase
    {
        public ButtonItem() : base(new ToolStripButton()) { }
    }
}
