// Stand-in for the dongle vendor's API (namespace CodeMeter): the access request and its options.
namespace CodeMeter
{
    public enum CmAccessOption
    {
        CM_ACCESS_LOCAL,
        CM_ACCESS_NET,
        CM_ACCESS_WAIT
    }

    public class CmAccess
    {
        [System.Flags]
        public enum Option
        {
            None = 0,
            CM_ACCESS_SUBSYSTEM = 0x1,
            CM_ACCESS_INTERATTR = 0x2,
            CM_ACCESS_READONLY = 0x4,
            CM_ACCESS_IGNORERESERVED = 0x8
        }

        public Option Ctrl { get; set; }
        public uint FirmCode { get; set; }
        public uint ProductCode { get; set; }
        public string Servername { get; set; }
        public CmBoxInfo BoxInfo { get; set; }
    }

    public class CmAccess2 : CmAccess
    {
        public ushort BoxMask { get; set; }
        public uint SerialNumber { get; set; }
        public uint ProductItemReference { get; set; }
    }
}
