// Stand-in for the IDE's navigator (project tree) control interface.
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.NavigatorControl
{
    public interface INavigatorControl
    {
        ISVNode[] SelectedSVNodes { get; }
        System.Windows.Forms.Control Control { get; }
        /// <summary>The structured view the navigator shows (the devices tree, the POUs ...).</summary>
        System.Guid StructuredViewGuid { get; }
        /// <summary>Draws the nodes of these objects again.</summary>
        void UpdateNodes(System.Guid[] objectGuids);
    }
}
