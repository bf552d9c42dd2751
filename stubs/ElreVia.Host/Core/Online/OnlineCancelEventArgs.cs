// Stand-in for the IDE's online event args that a handler can cancel, and the events that carry
// them (PELTELOR.ElreVia.Core.Online).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    public class OnlineCancelEventArgs : OnlineEventArgs
    {
        public OnlineCancelEventArgs(Guid guidApplication) : base(guidApplication) { }

        /// <summary>Set by a handler to cancel; the exception tells why.</summary>
        public bool Cancel { get; set; }
        public Exception CancelException { get; set; }

        /// <summary>The object the event is about (the application).</summary>
        public Guid ObjectGuid => GuidApplication;
    }

    public delegate void BeforeApplicationLoginEventHandler(object sender, OnlineCancelEventArgs e);
    public delegate void BeforeApplicationLogoutEventHandler(object sender, OnlineCancelEventArgs e);
    public delegate void BeforeApplicationDownloadEventHandler(object sender, OnlineCancelEventArgs e);
}
