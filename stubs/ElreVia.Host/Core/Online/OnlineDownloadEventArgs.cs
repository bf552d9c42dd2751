// Stand-in for the IDE's download event args and the events that carry them
// (PELTELOR.ElreVia.Core.Online).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    public class OnlineDownloadEventArgs : OnlineEventArgs
    {
        public OnlineDownloadEventArgs(Guid guidApplication, bool bOnlineChange, Exception exception) : base(guidApplication)
        {
            OnlineChange = bOnlineChange;
            Exception = exception;
        }

        public bool OnlineChange { get; }
        /// <summary>Null when the download succeeded.</summary>
        public Exception Exception { get; }
    }

    public delegate void DuringApplicationDownloadEventHandler(object sender, OnlineDownloadEventArgs e);
    public delegate void AfterApplicationDownloadEventHandler(object sender, OnlineDownloadEventArgs e);
    public delegate void AfterApplicationDownload2EventHandler(object sender, OnlineDownloadEventArgs e);
}
