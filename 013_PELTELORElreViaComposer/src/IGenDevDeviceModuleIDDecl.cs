using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Module identification declaration of the generic device generator.
    /// </summary>
    [ReleasedInterface]
    public interface IGenDevDeviceModuleIDDecl : IGenDevDeviceDecl { }
}
