// Stand-in for the IDE's service reader (PELTELOR.ElreVia.Core.Online): the top-level tags of a
// reply frame; declaration only.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IServiceReader : IEnumerable<IServiceTagReader>
    {
        ushort ServiceGroup { get; }
        ushort ServiceId { get; }
        uint SessionId { get; }
        IServiceHeader Header { get; }
    }
}
