// Stand-in for the IDE's reader of one tag of a reply frame (PELTELOR.ElreVia.Core.Online): the
// children of a complex tag, or the content of a data tag read in sequence; declaration only.
using System.Collections.Generic;
using System.Text;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IServiceTagReader : IEnumerable<IServiceTagReader>
    {
        uint TagId { get; }
        bool IsDataTag { get; }
        int UnreadContentSize { get; }
        byte ReadByte();
        short ReadShort();
        ushort ReadUShort();
        int ReadInt();
        uint ReadUInt();
        long ReadLong();
        /// <summary>Reads up to the terminating zero (or the end of the content).</summary>
        string ReadString(Encoding encoding);
        /// <summary>Reads the rest of the content.</summary>
        byte[] ReadBytes();
        byte[] ReadBytes(int nCount);
        /// <summary>The children of a complex tag.</summary>
        new IServiceTagEnumerator GetEnumerator();
    }

    public interface IServiceTagEnumerator : IEnumerator<IServiceTagReader>
    {
    }
}
