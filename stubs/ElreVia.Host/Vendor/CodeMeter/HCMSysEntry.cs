// Stand-in for the dongle vendor's API (namespace CodeMeter): a handle to an opened subsystem, container or licence.
namespace CodeMeter
{
    public class HCMSysEntry
    {
    }
}
