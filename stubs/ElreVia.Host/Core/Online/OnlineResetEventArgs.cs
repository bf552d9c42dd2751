// Stand-in for the IDE's reset event args and the events that carry them
// (PELTELOR.ElreVia.Core.Online).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    public class OnlineResetEventArgs : OnlineEventArgs
    {
        public OnlineResetEventArgs(Guid guidApplication, ResetOption option) : base(guidApplication) { Option = option; }
        public ResetOption Option { get; }
    }

    public delegate void BeforeApplicationResetEventHandler(object sender, OnlineResetEventArgs e);
    public delegate void AfterApplicationResetEventHandler(object sender, OnlineResetEventArgs e);
}
