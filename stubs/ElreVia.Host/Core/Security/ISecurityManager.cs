// Stand-in for the IDE's security manager interfaces (PELTELOR.ElreVia.Core.Security).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace PELTELOR.ElreVia.Core.Security
{
    public interface ISecurityManager
    {
        /// <summary>The logged-in user; IX509CurrentUser2 when the user has certificates.</summary>
        object CurrentUser { get; }
        IX509CertificateProvider X509CertificateProvider { get; }
        /// <summary>Writes magic, the SHA-256 checksum of the data, then the data.</summary>
        void SaveChecksumStream(byte[] magic, Stream data, Stream output);
        /// <summary>Reads what SaveChecksumStream wrote: the data goes to output, the checksum is returned.</summary>
        byte[] LoadChecksumStream(byte[] magic, Stream input, Stream output);
        Stream LoadEncryptedStream(X509Certificate2 certificate, Stream input, string stStreamName, out IList<X509Certificate2> circleOfTrust, out IList<string> inappropriateCertificates);
        void SaveEncryptedStream(Stream data, IList<X509Certificate2> circleOfTrust, Stream output);
        byte[] SignBytesPkcs7(X509UseCase useCase, X509Certificate2 certificate, byte[] data, string stPath, out DateTime timeStampUtc);
        void VerifySignedBytesPkcs7(X509UseCase useCase, string stPath, byte[] data, byte[] signature, out string stName, out X509Certificate2Collection certificates, out DateTime timeStampUtc);
    }

    public interface ISecurityManager3 : ISecurityManager
    {
        void RaiseX509CertificateWarning(object sender, X509CertificateWarningEventArgs e);
    }

    public interface ISecurityManager5 : ISecurityManager3
    {
        bool IsUntrustedSelfSignedCertificate(X509Certificate2 certificate);
        /// <summary>Adds the certificate to the trusted ones and raises X509CertificateTrusted.</summary>
        void TrustCertificate(X509Certificate2 certificate);
        event EventHandler<X509CertificateTrustEventArgs> X509CertificateTrusted;
    }
}
