using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Position that a logged message refers to.
    /// </summary>
    [ReleasedInterface]
    public interface ILoggerPos { }
}
