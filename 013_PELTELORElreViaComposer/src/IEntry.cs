using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Entry of a module declaration section.
    /// </summary>
    [ReleasedInterface]
    public interface IEntry { }
}
