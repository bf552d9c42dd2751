// Stand-in for the IDE's exception of an operation cancelled without a message (PELTELOR.ElreVia.Core).
using System;

namespace PELTELOR.ElreVia.Core
{
    public class SilentOperationCancelledException : Exception
    {
        public SilentOperationCancelledException(Exception inner) : base(inner?.Message, inner) { }
    }
}
