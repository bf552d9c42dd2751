// Stand-in for the IDE's method object interface (PELTELOR.ElreVia.MethodObject).
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;

namespace PELTELOR.ElreVia.MethodObject
{
    public interface IPOUMethodObject : IObject
    {
        IImplementationObject Implementation { get; }
    }
}
