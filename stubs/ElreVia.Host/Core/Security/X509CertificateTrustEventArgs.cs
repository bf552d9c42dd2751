// Stand-in for the IDE's security manager (PELTELOR.ElreVia.Core.Security): a certificate the user
// has just trusted.
using System;
using System.Security.Cryptography.X509Certificates;

namespace PELTELOR.ElreVia.Core.Security
{
    public class X509CertificateTrustEventArgs : EventArgs
    {
        public X509CertificateTrustEventArgs(X509Certificate2 trustedCertificate)
        {
            TrustedCertificate = trustedCertificate;
        }

        public X509Certificate2 TrustedCertificate { get; }
    }
}
