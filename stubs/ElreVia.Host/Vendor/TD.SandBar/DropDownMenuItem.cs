// Stand-in for the vendor toolbar library TD.SandBar: a toolbar button that opens a menu of items.
using System.Windows.Forms;

namespace TD.SandBar
{
    public class DropDownMenuItem : ToolbarItemBase
    {
        public DropDownMenuItem() : this(new ToolStripDropDownButton()) { }

        private DropDownMenuItem(ToolStripDropDownButton button) : base(button)
        {
            Items = new ToolbarItemCollection(button.DropDownItems);
        }

        public ToolbarItemCollection Items { get; }
    }
}
