// Stand-in for the IDE's signature information of a project (PELTELOR.ElreVia.Core.Security).
using System;
using System.Security.Cryptography.X509Certificates;

namespace PELTELOR.ElreVia.Core.Security
{
    public interface IX509SignatureInformationProvider
    {
        DateTime TimeStampUtc { get; set; }
        string SigningInformation { get; set; }
        void SetCertificates(X509Certificate2Collection certificates);
    }
}
