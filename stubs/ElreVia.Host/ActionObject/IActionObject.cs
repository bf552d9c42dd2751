// Stand-in for the IDE's action object interface (PELTELOR.ElreVia.ActionObject).
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;

namespace PELTELOR.ElreVia.ActionObject
{
    public interface IActionObject : IObject
    {
        IImplementationObject Implementation { get; }
    }
}
