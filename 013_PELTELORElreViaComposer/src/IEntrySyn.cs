using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Syntax tree of an entry of a module declaration.
    /// </summary>
    [ReleasedInterface]
    public interface IEntrySyn { }
}
