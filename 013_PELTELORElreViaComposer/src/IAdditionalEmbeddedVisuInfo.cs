using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Information about an additional embedded visualization.
    /// </summary>
    [ReleasedInterface]
    public interface IAdditionalEmbeddedVisuInfo { }
}
