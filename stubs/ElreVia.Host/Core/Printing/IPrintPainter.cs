// Stand-in for the IDE's printing (PELTELOR.ElreVia.Core.Printing): paints an object page by page.
using System.Drawing;

namespace PELTELOR.ElreVia.Core.Printing
{
    public interface IPrintPainter
    {
        /// <summary>Paints the next page into the rectangle; true while more pages follow.</summary>
        bool PrintPage(Graphics g, Rectangle pageRect, out int nConsumedHeight);
    }
}
