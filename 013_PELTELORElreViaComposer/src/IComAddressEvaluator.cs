using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Resolves connector IDs to their communication addresses.
    /// </summary>
    [ReleasedInterface]
    public interface IComAddressEvaluator { }
}
