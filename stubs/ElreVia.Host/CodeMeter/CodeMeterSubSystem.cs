// Stand-in for the IDE's dongle wrapper (PELTELOR.ElreVia.CodeMeter): the local or a remote dongle
// runtime. There is none here: no dongles are connected, no licence servers are visible, and a
// server's licences can't be read.
using System;
using System.Net;

namespace PELTELOR.ElreVia.CodeMeter
{
    public class CodeMeterSubSystem : IDisposable
    {
        private readonly IPAddress _server;

        public CodeMeterSubSystem(bool readOnly)
        {
        }

        public CodeMeterSubSystem(IPAddress server, bool readOnly)
        {
            _server = server;
        }

        public CodeMeterDongleInfo[] GetConnectedDongles() => new CodeMeterDongleInfo[0];

        public static string[] GetIpAddressesOfRemoteServers() => new string[0];

        public CodeMeterLicenseInfo[] GetLicenses(uint[] firmCodes)
        {
            throw new CodeMeterException(CodeMeterDongle.ErrorNoContainer, "No licence server at " + _server + ".");
        }

        public void Dispose()
        {
        }
    }
}
