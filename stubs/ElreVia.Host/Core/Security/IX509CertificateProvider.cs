// Stand-in for the IDE's X509 certificate provider (PELTELOR.ElreVia.Core.Security).
using System;
using System.Security.Cryptography.X509Certificates;

namespace PELTELOR.ElreVia.Core.Security
{
    public interface IX509CertificateProvider
    {
        bool IsUseCaseSupported(X509UseCase useCase);
        bool IsUseCaseEnforced(X509UseCase useCase);
        X509Certificate2 GetCertForThumbprint(X509UseCase useCase, string stThumbprint);
        void ValidateCertificates(X509UseCase useCase, X509Certificate2Collection certificates, DateTime validationTime);
    }
}
