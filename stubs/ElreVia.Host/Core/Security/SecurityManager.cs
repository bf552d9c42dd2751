// Stand-in for the IDE's security manager: no user certificates, every X509 use case unsupported
// and not enforced (so nothing is signed, verified or encrypted with certificates); the project
// file checksum of the integrity check is a plain SHA-256.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Security
{
    [TypeGuid("{7c1e5a20-3d9b-4f6e-8a47-1b2c3d4e5f61}")]
    public class SecurityManager : ISecurityManager5, IX509CertificateProvider
    {
        public object CurrentUser => null;

        public IX509CertificateProvider X509CertificateProvider => this;

        public bool IsUseCaseSupported(X509UseCase useCase) => false;

        public bool IsUseCaseEnforced(X509UseCase useCase) => false;

        public X509Certificate2 GetCertForThumbprint(X509UseCase useCase, string stThumbprint) => null;

        public void ValidateCertificates(X509UseCase useCase, X509Certificate2Collection certificates, DateTime validationTime)
            => throw Unsupported(useCase);

        public void SaveChecksumStream(byte[] magic, Stream data, Stream output)
        {
            data.Position = 0;
            byte[] checksum;
            using (var sha = SHA256.Create())
                checksum = sha.ComputeHash(data);
            output.Write(magic, 0, magic.Length);
            output.Write(checksum, 0, checksum.Length);
            data.Position = 0;
            data.CopyTo(output);
        }

        public byte[] LoadChecksumStream(byte[] magic, Stream input, Stream output)
        {
            var head = new byte[magic.Length];
            var checksum = new byte[32];
            if (input.Read(head, 0, head.Length) != head.Length || !head.SequenceEqual(magic) || input.Read(checksum, 0, checksum.Length) != checksum.Length)
                throw new InvalidDataException("The stream has no checksum.");
            input.CopyTo(output);
            return checksum;
        }

        public Stream LoadEncryptedStream(X509Certificate2 certificate, Stream input, string stStreamName, out IList<X509Certificate2> circleOfTrust, out IList<string> inappropriateCertificates)
            => throw Unsupported(X509UseCase.ProjectEncryption);

        public void SaveEncryptedStream(Stream data, IList<X509Certificate2> circleOfTrust, Stream output)
            => throw Unsupported(X509UseCase.ProjectEncryption);

        public byte[] SignBytesPkcs7(X509UseCase useCase, X509Certificate2 certificate, byte[] data, string stPath, out DateTime timeStampUtc)
            => throw Unsupported(useCase);

        public void VerifySignedBytesPkcs7(X509UseCase useCase, string stPath, byte[] data, byte[] signature, out string stName, out X509Certificate2Collection certificates, out DateTime timeStampUtc)
            => throw Unsupported(useCase);

        public void RaiseX509CertificateWarning(object sender, X509CertificateWarningEventArgs e)
            => throw Unsupported(e.UseCase);

        public bool IsUntrustedSelfSignedCertificate(X509Certificate2 certificate) => certificate != null;

        /// <summary>The stand-in keeps no certificate store: trusting only tells the listeners.</summary>
        public void TrustCertificate(X509Certificate2 certificate) => X509CertificateTrusted?.Invoke(this, new X509CertificateTrustEventArgs(certificate));

        public event EventHandler<X509CertificateTrustEventArgs> X509CertificateTrusted;

        private static Exception Unsupported(X509UseCase useCase) => new X509UsageException(useCase, "X509 certificates are not supported here.");
    }
}
