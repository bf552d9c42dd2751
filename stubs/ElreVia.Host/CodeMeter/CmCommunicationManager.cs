// Stand-in for the IDE's licence-server client for device containers (PELTELOR.ElreVia.CodeMeter).
// There is no licence server: activation, return and confirmation are all refused with an error; the
// URL is only named in the message, nothing is sent.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.CodeMeter
{
    public class CmCommunicationManager
    {
        private readonly string _url;

        public CmCommunicationManager(string url)
        {
            _url = url;
        }

        /// <summary>Sends a container's context with a ticket; the answer would be the update for the container.</summary>
        public void ActivateTicket(string ticketId, IEnumerable<uint> licenseIds, IEnumerable<uint> firmCodes, string context, out string update)
        {
            update = null;
            throw new LicenseServerRefusedException(_url);
        }

        public void ReturnLicense(string ticketId, uint firmCode, List<int> licenseIds, string context, out string update)
        {
            update = null;
            throw new LicenseServerRefusedException(_url);
        }

        public void ReturnLicense(string ticketId, uint firmCode, List<uint> licenseIds, string context, out string update)
        {
            update = null;
            throw new LicenseServerRefusedException(_url);
        }

        public void Confirm(string ticketId, uint firmCode, List<int> licenseIds, string context)
        {
            throw new LicenseServerRefusedException(_url);
        }

        public void Confirm(string ticketId, string containerSerial, string context)
        {
            throw new LicenseServerRefusedException(_url);
        }
    }
}
