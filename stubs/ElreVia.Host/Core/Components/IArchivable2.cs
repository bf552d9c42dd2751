// Stand-in for the IDE's marker of archivable objects that can also be stored for another profile
// (PELTELOR.ElreVia.Core.Components).
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Components
{
    public interface IArchivable2 : IArchivable
    {
    }
}
