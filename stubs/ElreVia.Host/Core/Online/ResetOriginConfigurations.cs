// Stand-in for the IDE's options of a reset to origin of a device (PELTELOR.ElreVia.Core.Online).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    [Flags]
    public enum ResetOriginConfigurations
    {
        None = 0,
        AllowResetToFactorySettings = 1,
        NotifyApplicationsToStop = 2,
        DoNotClearRetains = 4
    }
}
