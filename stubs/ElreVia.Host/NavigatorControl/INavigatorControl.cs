// Stand-in for the IDE's navigator (project tree) control interface.
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.NavigatorControl
{
    public interface INavigatorControl
    {
        ISVNode[] SelectedSVNodes { get; }
        System.Windows.Forms.Control Control { get; }
    }
}
