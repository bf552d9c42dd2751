// Stand-in for the IDE's extension of the navigator (project and devices tree)
// (PELTELOR.ElreVia.NavigatorControl): callbacks that filter the nodes or change how they are drawn
// (text, colours, font, extra icons). A callback may be null.
using System.Drawing;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.NavigatorControl
{
    public interface INavigatorControlExtension3
    {
        NavigatorProjectRenderingCallback GetProjectRenderingCallback(INavigatorControl control);
        NavigatorIconCallback GetAdditionalIconCallback(INavigatorControl control);
        NavigatorControlFilterCallback GetAdditionalFilterCallback(INavigatorControl control);
        NavigatorRenderingCallback GetAdditionalRenderingCallback(INavigatorControl control);
    }

    /// <summary>How the node of a project is drawn.</summary>
    public delegate void NavigatorProjectRenderingCallback(INavigatorControl control, int nProjectHandle, ref string stText, ref Color foreColor, ref Color backColor, ref FontStyle fontStyle);

    /// <summary>The icon of an object's node (null: the usual one).</summary>
    public delegate Icon NavigatorIconCallback(INavigatorControl control, IMetaObjectStub metaObject);

    /// <summary>Whether an object's node is shown.</summary>
    public delegate bool NavigatorControlFilterCallback(INavigatorControl control, IMetaObjectStub metaObject);

    /// <summary>How an object's node is drawn; decoratingIcons are drawn after its text.</summary>
    public delegate void NavigatorRenderingCallback(INavigatorControl control, IMetaObjectStub metaObject, object data, ref string stText, ref Color foreColor, ref Color backColor, ref FontStyle fontStyle, ref Icon[] decoratingIcons);
}
