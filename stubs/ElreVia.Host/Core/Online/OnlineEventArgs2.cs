// Stand-in for the IDE's online event args with a cause, and the events that carry them
// (PELTELOR.ElreVia.Core.Online).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    public enum OnlineEventCause
    {
        ValuesWritten,
        ValuesForced,
        ForcesReleased
    }

    public class OnlineEventArgs2 : OnlineEventArgs
    {
        public OnlineEventArgs2(Guid guidApplication, OnlineEventCause cause, IMonitoringExpression[] expressions) : base(guidApplication)
        {
            Cause = cause;
            Expressions = expressions;
        }

        public OnlineEventCause Cause { get; }
        public IMonitoringExpression[] Expressions { get; }
    }

    public delegate void OnForcingVariablesEventHandler(object sender, OnlineEventArgs2 e);
    public delegate void OnWritingVariablesEventHandler(object sender, OnlineEventArgs2 e);
}
