// Stand-in for the IDE's painter of printed pages (PELTELOR.ElreVia.Core.Printing).
using System.Drawing;

namespace PELTELOR.ElreVia.Core.Printing
{
    public interface IPrintPainter
    {
        /// <summary>Draws the next page into the rectangle; true while more pages follow.</summary>
        bool PrintPage(Graphics g, Rectangle pageRect, out int nConsumedHeight);
    }
}
