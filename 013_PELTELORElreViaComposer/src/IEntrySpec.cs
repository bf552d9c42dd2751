using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Specification of an entry allowed in a declaration section.
    /// </summary>
    [ReleasedInterface]
    public interface IEntrySpec { }
}
