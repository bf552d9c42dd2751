using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Interface for a CFC text item
    /// </summary>
    [ReleasedInterface]
    public interface ICFCText : ICFCItem
    {
    }
}
