using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// A point of a routed CFC connection
    /// </summary>
    [ReleasedInterface]
    public interface ICFCPoint
    {
    }
}
