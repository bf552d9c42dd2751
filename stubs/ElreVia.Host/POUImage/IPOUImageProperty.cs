// Stand-in for the IDE's POU image plug-in (PELTELOR.ElreVia.POUImage): the image property of a POU;
// declaration only.
using System.Drawing;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.POUImage
{
    public interface IPOUImageProperty : IObjectProperty
    {
        Image RenderedImage { get; }
    }
}
