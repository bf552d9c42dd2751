// Stand-in for the IDE's X509 usage exception (PELTELOR.ElreVia.Core.Security).
using System;

namespace PELTELOR.ElreVia.Core.Security
{
    public class X509UsageException : Exception
    {
        public X509UsageException(X509UseCase useCase, string message) : base(message) { UseCase = useCase; }
        public X509UseCase UseCase { get; }
    }
}
