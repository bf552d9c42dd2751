// Stand-in for the dongle vendor's API (namespace CodeMeter): the activation data of a firm item.
namespace CodeMeter
{
    public class CmActLicenseInfo2
    {
        public string CmActId { get; set; }
        public uint TelephoneId { get; set; }
        public uint FirmCode { get; set; }
    }
}
