using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Settings of a code generator, created by its factory.
    /// </summary>
    [ReleasedInterface]
    public interface IGeneratorSettings { }
}
