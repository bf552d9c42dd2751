// Stand-in for the IDE's licence-server client, protocol 5.54 (PELTELOR.ElreVia.CodeMeter.Communication554).
// There is no licence server: every ticket look-up, activation and return is refused with an error.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.CodeMeter.Communication554
{
    public static class CodeMeterWebCommunicationManager554
    {
        private static string s_url;

        public static void Initialize(string url)
        {
            s_url = url;
        }

        public static ITicketInformation GetTicketInformation(string ticketId)
        {
            throw new LicenseServerRefusedException(s_url);
        }

        public static void ActivateTicket(CodeMeterDongleInfo dongle, string ticketId, IEnumerable<uint> firmCodes, IEnumerable<uint> licenseIds,
            IDictionary<string, IEnumerable<uint>> cmActIdToFirmCodes, bool developmentContainer)
        {
            throw new LicenseServerRefusedException(s_url);
        }

        public static void ReturnLicense(CodeMeterDongleInfo dongle, string ticketId, IEnumerable<uint> firmCodes, IEnumerable<uint> licenseIds, IEnumerable<string> cmActIds)
        {
            throw new LicenseServerRefusedException(s_url);
        }
    }
}
