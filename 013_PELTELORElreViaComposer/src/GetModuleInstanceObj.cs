using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Supplies the module instance object that a subeditor shows.
    /// </summary>
    [ReleasedDelegate]
    public delegate IModuleInstanceObject GetModuleInstanceObj();
}
