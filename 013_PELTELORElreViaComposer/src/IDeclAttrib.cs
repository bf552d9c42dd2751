using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Attribute of a declared variable.
    /// </summary>
    [ReleasedInterface]
    public interface IDeclAttrib { }
}
