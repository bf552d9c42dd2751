// Stand-in for the dongle vendor's API (namespace CodeMeter): one container (box).
namespace CodeMeter
{
    public class CmBoxInfo
    {
        public ushort BoxMask { get; set; }
        public uint SerialNumber { get; set; }
        public byte MajorVersion { get; set; }
        public byte MinorVersion { get; set; }
    }
}
