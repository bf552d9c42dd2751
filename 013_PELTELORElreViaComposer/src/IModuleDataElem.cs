using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Element of the module instance data tree (dictionary, list or item).
    /// </summary>
    [ReleasedInterface]
    public interface IModuleDataElem { }
}
