// Stand-in for the IDE's property object interface (PELTELOR.ElreVia.PropertyObject).
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.PropertyObject
{
    public interface IPropertyObject : IObject
    {
    }
}
