using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Interface for a pin of a CFC element
    /// </summary>
    [ReleasedInterface]
    public interface ICFCPin : ICFCItem
    {
    }
}
