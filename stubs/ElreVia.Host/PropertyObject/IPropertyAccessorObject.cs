// Stand-in for the IDE's property accessor (Get/Set) object interface (PELTELOR.ElreVia.PropertyObject).
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;

namespace PELTELOR.ElreVia.PropertyObject
{
    public interface IPropertyAccessorObject : IObject
    {
        IImplementationObject Implementation { get; }
        bool IsGetAccessor { get; }
    }
}
