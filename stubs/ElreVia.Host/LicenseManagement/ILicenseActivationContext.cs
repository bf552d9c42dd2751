// Stand-in for the IDE's activation context (PELTELOR.ElreVia.LicenseManagement): one ticket, URL and
// firm code with the licence ids to activate (int ids in 007, uint ids in 021).
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface ILicenseActivationContext
    {
        string Url { get; }
        string TicketId { get; }
        uint FirmCode { get; }
        IEnumerable<int> LicenseIds { get; set; }
    }

    public interface ILicenseActivationContext2 : ILicenseActivationContext
    {
        IEnumerable<uint> LicenseIds2 { get; set; }
    }
}
