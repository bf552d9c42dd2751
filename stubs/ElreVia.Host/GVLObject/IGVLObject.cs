// Stand-in for the IDE's global variable list object interface (PELTELOR.ElreVia.GVLObject).
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.GVLObject
{
    public interface IGVLObject : IObject
    {
    }
}
