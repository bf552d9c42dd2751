using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Range of one dimension of an IEC array type.
    /// </summary>
    [ReleasedInterface]
    public interface IArrayRange { }
}
