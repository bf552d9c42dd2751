// Stand-in for the vendor toolbar library TD.SandBar (namespace TD.SandBar): a toolbar built on
// the Windows Forms ToolStrip; its items wrap ToolStrip items.
using System;
using System.Windows.Forms;

namespace TD.SandBar
{
    public enum ToolBarOverflow
    {
        Show,
        Hide,
        CancelOrHide
    }

    public class ToolBar : ToolStrip
    {
        public ToolBar()
        {
            Items = new ToolbarItemCollection(base.Items);
            GripStyle = ToolStripGripStyle.Hidden;
        }

        public Guid Guid { get; set; }

        public ToolBarOverflow Overflow { get; set; }

        public new ToolbarItemCollection Items { get; }
    }

    /// <summary>A renderer in the look of Visual Studio 2005.</summary>
    public class WhidbeyRenderer : ToolStripProfessionalRenderer
    {
    }
}
