using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Arguments of the module declaration analysis.
    /// </summary>
    [ReleasedInterface]
    public interface IAnalyzerArgs { }
}
