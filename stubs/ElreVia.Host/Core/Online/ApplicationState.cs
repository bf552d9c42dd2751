// Stand-in for the IDE's state of an application on the device (PELTELOR.ElreVia.Core.Online).
// Names written two ways in the parts are aliases: running = Run, BreakpointReached and Halt =
// Breakpoint.
namespace PELTELOR.ElreVia.Core.Online
{
    public enum ApplicationState
    {
        None = 0,
        Run = 1,
        running = Run,
        stopped = 2,
        Breakpoint = 3,
        BreakpointReached = Breakpoint,
        Halt = Breakpoint,
        SingleCycle = 4,
        Detached = 5,
        Loaded = 6
    }
}
