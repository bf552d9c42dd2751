// Stand-in for the IDE's tool strip text box (PELTELOR.ElreVia.Controls.Extensions) that fills the
// free width of its tool strip and shows a cue text while empty.
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Controls.Extensions
{
    public class ToolStripSpringTextBox : ToolStripTextBox
    {
        /// <summary>The text shown while the box is empty (the stand-in keeps it only).</summary>
        public string CueBannerText { get; set; }

        /// <summary>The width the other items of a horizontal strip leave free (shared among spring boxes).</summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            if (Owner == null || IsOnOverflow || Owner.Orientation == Orientation.Vertical)
                return DefaultSize;
            int nWidth = Owner.DisplayRectangle.Width, nSprings = 0;
            if (Owner.OverflowButton.Visible)
                nWidth -= Owner.OverflowButton.Width + Owner.OverflowButton.Margin.Horizontal;
            foreach (ToolStripItem item in Owner.Items)
            {
                if (item.IsOnOverflow)
                    continue;
                if (item is ToolStripSpringTextBox)
                    nSprings++;
                else
                    nWidth -= item.Width;
                nWidth -= item.Margin.Horizontal;
            }
            Size size = base.GetPreferredSize(constrainingSize);
            size.Width = System.Math.Max(DefaultSize.Width, nWidth / System.Math.Max(1, nSprings));
            return size;
        }
    }
}
