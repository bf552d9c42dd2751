using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Extension declaration of a module.
    /// </summary>
    [ReleasedInterface]
    public interface IExtensionDecl { }
}
