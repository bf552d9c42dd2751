using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Compile information of a project that generators and declarations work with.
    /// </summary>
    [ReleasedInterface]
    public interface ICompileInfo { }
}
