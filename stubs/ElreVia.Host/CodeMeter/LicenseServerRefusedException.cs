// Stand-in for the IDE's licence-server client (PELTELOR.ElreVia.CodeMeter): the refusal that the
// stand-in licence server gives to every request.
using System;

namespace PELTELOR.ElreVia.CodeMeter
{
    public class LicenseServerRefusedException : Exception
    {
        public LicenseServerRefusedException(string url)
            : base("The licence server " + (string.IsNullOrEmpty(url) ? "" : url + " ") + "refused the request: no licence server is available.")
        {
        }
    }
}
