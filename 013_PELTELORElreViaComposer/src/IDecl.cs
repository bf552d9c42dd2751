using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Declaration of a function block as the module uses it.
    /// </summary>
    [ReleasedInterface]
    public interface IDecl { }
}
