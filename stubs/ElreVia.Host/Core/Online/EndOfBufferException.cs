// Stand-in for the IDE's exception of a tagged service writer whose frame is full
// (PELTELOR.ElreVia.Core.Online).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    public class EndOfBufferException : Exception
    {
        public EndOfBufferException() : base("The service frame is full.") { }
    }
}
