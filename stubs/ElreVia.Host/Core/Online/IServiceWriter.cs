// Stand-in for the IDE's service writer (PELTELOR.ElreVia.Core.Online): a request frame that can
// be written to a stream; declaration only.
using System.IO;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IServiceWriter
    {
        int Size { get; }
        void WriteTo(BinaryWriter writer);
    }
}
