// Stand-in for the IDE's property flags a device reports at login (PELTELOR.ElreVia.Core.Online).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    [Flags]
    public enum TargetProperties : uint
    {
        None = 0,
        Monitoring2Available = 0x2
    }
}
