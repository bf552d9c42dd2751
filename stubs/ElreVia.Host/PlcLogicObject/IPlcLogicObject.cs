// Stand-in for the IDE's PLC logic object interface (PELTELOR.ElreVia.PlcLogicObject).
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.PlcLogicObject
{
    public interface IPlcLogicObject : IObject
    {
    }
}
