// Stand-in for the IDE's online features a device or application may support
// (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public enum OnlineFeatureEnum
    {
        Break,
        Breakpoints,
        DataBreakpoints,
        DebugBreakpoint,
        HardwareBreakpoints
    }
}
