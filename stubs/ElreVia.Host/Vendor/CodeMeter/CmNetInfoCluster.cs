// Stand-in for the dongle vendor's API (namespace CodeMeter): network usage of licences on a server.
namespace CodeMeter
{
    public class CmNetInfoCluster
    {
        public uint ProductItemRef { get; set; }
        public uint Serial { get; set; }
        public ushort Mask { get; set; }
        public uint FirmCode { get; set; }
        public uint TotalLicenses { get; set; }
        public uint UsedLicenses { get; set; }
        public uint FreeLicenses { get; set; }
    }

    public class CmNetInfoUserExt
    {
        public class CmCredential
        {
            public string Username { get; set; }
        }

        public uint ProductItemRef { get; set; }
        public uint Serial { get; set; }
        public ushort Mask { get; set; }
        public uint FirmCode { get; set; }
        public CmCredential Credential { get; set; }
        public string ClientAddress { get; set; }
    }
}
