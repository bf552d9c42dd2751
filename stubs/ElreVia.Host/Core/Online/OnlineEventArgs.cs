// Stand-in for the IDE's online event args and the events that carry them
// (PELTELOR.ElreVia.Core.Online).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    public class OnlineEventArgs : EventArgs
    {
        public OnlineEventArgs(Guid guidApplication) { GuidApplication = guidApplication; }
        public Guid GuidApplication { get; }
        /// <summary>The object the event is about (the application).</summary>
        public Guid GuidObject => GuidApplication;
    }

    public delegate void AfterApplicationLoginEventHandler(object sender, OnlineEventArgs e);
    public delegate void AfterApplicationLogoutEventHandler(object sender, OnlineEventArgs e);
    public delegate void ApplicationStateChangedEventHandler(object sender, OnlineEventArgs e);
    public delegate void OperatingStateChangedEventHandler(object sender, OnlineEventArgs e);
    public delegate void CurrentPositionChangedEventHandler(object sender, OnlineEventArgs e);
    public delegate void BeforeOfflineBootApplicationEventHandler(object sender, OnlineEventArgs e);
    public delegate void AfterOfflineBootApplicationEventHandler(object sender, OnlineEventArgs e);
    public delegate void BeforeMonitoringCycleStartingEventHandler(object sender, OnlineEventArgs e);
    public delegate void AfterMonitoringCycleFinishedEventHandler(object sender, OnlineEventArgs e);
}
