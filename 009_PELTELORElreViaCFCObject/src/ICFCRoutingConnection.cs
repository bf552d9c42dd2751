using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// A CFC connection whose path is routed through points
    /// </summary>
    [ReleasedInterface]
    public interface ICFCRoutingConnection : ICFCConnection
    {
    }
}
