// Stand-in for the IDE's X509 certificate warning (PELTELOR.ElreVia.Core.Security).
using System;
using System.Security.Cryptography.X509Certificates;

namespace PELTELOR.ElreVia.Core.Security
{
    public class X509CertificateWarningEventArgs : EventArgs
    {
        public X509CertificateWarningEventArgs(X509UseCase useCase, string stName, X509Certificate2 certificate, string stMessage)
        {
            UseCase = useCase;
            Name = stName;
            Certificate = certificate;
            Message = stMessage;
        }

        public X509UseCase UseCase { get; }
        public string Name { get; }
        public X509Certificate2 Certificate { get; }
        public string Message { get; }
        public bool Cancel { get; set; }
    }
}
