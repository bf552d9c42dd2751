using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Access to a variable of a module instance (member or index access).
    /// </summary>
    [ReleasedInterface]
    public interface IInstanceAccess { }
}
