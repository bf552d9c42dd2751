// Stand-in for the IDE's operating state flags of an application (PELTELOR.ElreVia.Core.Online).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    [Flags]
    public enum OperatingState : uint
    {
        None = 0,
        ForceActive = 0x10,
        FlowControlActive = 0x800
    }
}
