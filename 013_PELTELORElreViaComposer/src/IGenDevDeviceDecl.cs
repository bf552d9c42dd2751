using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Device declaration of the generic device generator.
    /// </summary>
    [ReleasedInterface]
    public interface IGenDevDeviceDecl { }
}
