// Stand-in for the IDE's exception of an operation the user cancelled (PELTELOR.ElreVia.Core).
using System;

namespace PELTELOR.ElreVia.Core
{
    public class CancelledByUserException : Exception
    {
        public CancelledByUserException() : base("Cancelled by the user.") { }
    }
}
