// Stand-in for the IDE's chunked memory stream (PELTELOR.ElreVia.Utilities): a MemoryStream here.
using System.IO;

namespace PELTELOR.ElreVia.Utilities
{
    public class ChunkedMemoryStream : MemoryStream
    {
    }
}
