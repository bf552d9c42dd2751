// Stand-in for the vendor toolbar library TD.SandBar: an entry of a drop-down menu.
using System.Windows.Forms;

namespace TD.SandBar
{
    public class MenuButtonItem : ToolbarItemBase
    {
        public MenuButtonItem() : base(new ToolStripMenuItem()) { }
    }
}
