using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Entry of a module declaration section, version 2.
    /// </summary>
    [ReleasedInterface]
    public interface IEntry2 : IEntry { }
}
