// Stand-in for the IDE's exception of the online layer (PELTELOR.ElreVia.Core.Online).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    public class OnlineManagerException : Exception
    {
        public OnlineManagerException(string message) : base(message) { }
        public OnlineManagerException(string message, Exception inner) : base(message, inner) { }
    }
}
