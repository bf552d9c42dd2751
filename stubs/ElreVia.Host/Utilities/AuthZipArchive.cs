// Stand-in for the IDE's zip archive with an embedded signature (PELTELOR.ElreVia.Utilities): a
// plain ZipArchive; signatures are never verified here (X509 is unsupported), so IsVerified is false.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;

namespace PELTELOR.ElreVia.Utilities
{
    public class AuthZipArchive : ZipArchive
    {
        public AuthZipArchive(Stream stream, ZipArchiveMode mode) : base(stream, mode)
        {
        }

        /// <summary>An archive to write; the timestamp server is never contacted here.</summary>
        public AuthZipArchive(Stream stream, ZipArchiveMode mode, bool leaveOpen, string stTimestampServerUrl) : base(stream, mode, leaveOpen)
        {
        }

        /// <summary>An archive to read; the previous verification state is carried on unchanged.</summary>
        public AuthZipArchive(Stream stream, ZipArchiveMode mode, bool leaveOpen, string stTimestampServerUrl, bool bVerifyOnline, EAuthZipArchiveVerificationState previousState)
            : base(stream, mode, leaveOpen)
        {
            VerificationState = new AuthZipArchiveVerificationState(previousState);
        }

        public bool IsVerified => false;

        /// <summary>The signing certificate; set before writing, never used to sign here.</summary>
        public X509Certificate2 Certificate { get; set; }

        public bool SupportsVerification => false;

        public AuthZipArchiveVerificationState VerificationState { get; }

        public X509Certificate2 TSACertificate => null;

        public DateTime Timestamp => DateTime.MinValue;

        public IReadOnlyList<X509Certificate2> AdditionalCertificates => new X509Certificate2[0];

        public Stream DecryptedStream => null;
    }

    [Flags]
    public enum EAuthZipArchiveVerificationState
    {
        None = 0,
        Okay = 0,
        CertificateExpired = 1,
        CertificateDoesNotMatch = 2,
        CertificateInvalid = 4,
        OnlineAccessFailed = 8,
        ExpectedOfflineException = 16,
        UnknownPublisherIdentityOrLacksInternetConnection = 32
    }

    public class AuthZipArchiveVerificationState
    {
        public AuthZipArchiveVerificationState(EAuthZipArchiveVerificationState state)
        {
            State = state;
        }

        public EAuthZipArchiveVerificationState State { get; }
    }

    public class ArchiveSignatureVerificationException : System.Exception
    {
        public ArchiveSignatureVerificationException(string message) : base(message) { }
    }
}
