// Stand-in for the dongle vendor's API (namespace CodeMeter): the query options.
namespace CodeMeter
{
    public enum CmGetInfoOption
    {
        CM_GEI_BOXINFO,
        CM_GEI_SYSTEM,
        CM_GEI_BOX_ENTRY,
        CM_GEI_ENTRY_DATA,
        CM_GEI_TRANSFER,
        CM_GEI_LTHISTORY,
        CM_GEI_NETINFO_CL,
        CM_GEI_NETINFO_USREXT,
        CM_GEI_CMACTLICENSEINFO
    }

    public enum CmGetServersOption
    {
    }

    public enum CmGetBoxesOption
    {
        CM_GET_NET_LOCALITY
    }

    [System.Flags]
    public enum CmGetBoxContentsOption
    {
        CM_GBCO_INFO_ITEMS = 0x1,
        CM_GBCO_INFO_LICENSE = 0x2
    }
}
