using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Reference of a module to a task (standard or custom).
    /// </summary>
    [ReleasedInterface]
    public interface IModuleTaskRef { }
}
