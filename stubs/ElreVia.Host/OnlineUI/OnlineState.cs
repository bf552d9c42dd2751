// Stand-in for the IDE's online state of an editor (PELTELOR.ElreVia.OnlineUI): the online
// application and the instance path it shows.
using System;

namespace PELTELOR.ElreVia.OnlineUI
{
    public struct OnlineState
    {
        public Guid OnlineApplication { get; set; }
        public string InstancePath { get; set; }
    }
}
