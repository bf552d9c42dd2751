// Stand-in for the dongle vendor's API (namespace CodeMeter): data fields of a licence entry.
namespace CodeMeter
{
    public enum GlobalEntryOption
    {
        CM_GE_NONE,
        CM_GE_USERDATA
    }

    public class CmEntryData
    {
        public uint Ctrl { get; set; }
        public byte[] Data { get; set; }
        public uint DataLen { get; set; }
    }

    public static class CmConvert
    {
        public static GlobalEntryOption ToGlobalEntryOption(uint ctrl) => (GlobalEntryOption)ctrl;
    }
}
