// Stand-in for the IDE's action object, version 2 (PELTELOR.ElreVia.ActionObject); declaration only.
using PELTELOR.ElreVia.ImplementationObject;

namespace PELTELOR.ElreVia.ActionObject
{
    public interface IActionObject2 : IActionObject
    {
        void SetImplementation(IImplementationObject implementation);
    }
}
