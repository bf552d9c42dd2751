// Stand-in for the IDE's drawing helpers: scaling a size by a zoom factor.
using System.Drawing;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public static class SizeExtensions
    {
        public static Size Multiply(this Size size, float fFactor)
        {
            return new Size((int)(size.Width * fFactor), (int)(size.Height * fFactor));
        }
    }
}
