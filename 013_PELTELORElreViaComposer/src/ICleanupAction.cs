using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Action that a generator leaves to be run at clean-build time.
    /// </summary>
    [ReleasedInterface]
    public interface ICleanupAction { }
}
