// Stand-in for the vendor toolbar library TD.SandBar: a text on a toolbar.
using System.Windows.Forms;

namespace TD.SandBar
{
    public class LabelItem : ToolbarItemBase
    {
        public LabelItem() : base(new ToolStripLabel()) { }
    }
}
