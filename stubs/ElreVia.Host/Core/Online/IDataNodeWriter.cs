// Stand-in for the IDE's data tag of a tagged service frame (PELTELOR.ElreVia.Core.Online);
// declaration only. Every write throws EndOfBufferException when the frame is full.
using System.Text;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IDataNodeWriter
    {
        int AvailableBytes { get; }
        void Write(byte value);
        void Write(short value);
        void Write(ushort value);
        void Write(int value);
        void Write(uint value);
        void Write(long value);
        void Write(byte[] value);
        void Write(byte[] value, int nOffset, int nCount);
        /// <summary>Writes the string in the encoding with its terminating zero.</summary>
        void Write(string value, Encoding encoding);
        /// <summary>Pads the content to a multiple of four bytes.</summary>
        void AlignWithFillByte(byte fill);
    }
}
