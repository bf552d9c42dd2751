// Stand-in for the IDE's complex tag of a tagged service frame (PELTELOR.ElreVia.Core.Online): a
// tag that holds other tags; declaration only.
using System.IO;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IComplexNodeWriter
    {
        IComplexNodeWriter AddComplexTag(int nTagId);
        IDataNodeWriter AddDataTag(int nTagId, ContentAlignment alignment);
        /// <summary>Number of direct child tags.</summary>
        int Count { get; }
        void RemoveAt(int nIndex);
        /// <summary>Bytes that can still be added before the frame is full.</summary>
        int AvailableBytes { get; }
        void WriteTo(BinaryWriter writer);
    }
}
