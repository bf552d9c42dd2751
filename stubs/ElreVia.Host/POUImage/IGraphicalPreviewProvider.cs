// Stand-in for the IDE's POU image plug-in (PELTELOR.ElreVia.POUImage): an object that paints its own
// graphical preview; declaration only.
using System.Drawing;

namespace PELTELOR.ElreVia.POUImage
{
    public interface IGraphicalPreviewProvider
    {
        void Paint(Graphics g, Rectangle clipRectangle);
    }
}
