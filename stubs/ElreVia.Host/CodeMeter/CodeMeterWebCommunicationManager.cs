// Stand-in for the IDE's licence-server client (PELTELOR.ElreVia.CodeMeter). There is no licence
// server: every ticket look-up, activation and context-file request is refused with an error; the
// URL is only remembered for the message, nothing is sent.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.CodeMeter
{
    public static class CodeMeterWebCommunicationManager
    {
        private static string s_url;

        public static void Initialize(string url, Func<string, string> temporaryFileName)
        {
            s_url = url;
        }

        public static ITicketInformation GetTicketInformation(string ticketId)
        {
            throw new LicenseServerRefusedException(s_url);
        }

        public static void ActivateRegularTicketOnLocalDongle(string ticketId, IEnumerable<uint> firmCodes, IEnumerable<int> licenseIds, CodeMeterDongleInfo dongle)
        {
            throw new LicenseServerRefusedException(s_url);
        }

        public static void GetContextUpdateFileAgain(string ticketId, string boxSerial, string url, out string newBoxContent)
        {
            newBoxContent = null;
            throw new LicenseServerRefusedException(url);
        }
    }
}
