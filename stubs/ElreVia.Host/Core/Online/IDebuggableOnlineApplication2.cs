// Stand-in for the IDE's debugging services of an online application (PELTELOR.ElreVia.Core.Online);
// declaration only.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IDebuggableOnlineApplication2
    {
        void SetTemporaryBreakpoint(ICompiledPOU compiledPOU, IBreakpoint breakpoint, string stInstancePath, string[] tasks);
        /// <summary>Sets the breakpoint on the device; a condition that does not compile is refused.</summary>
        void SetBreakpoint(ICompiledPOU compiledPOU, IBreakpoint breakpoint, string stInstancePath, string[] tasks,
            HitCountCondition hitCountCondition, int nHitCount, string stCondition);
        void ClearBreakpoint(ICompiledPOU compiledPOU, IBreakpoint breakpoint);
        void ClearDataBreakpoint(int iArea, int iOffset);
        void StepInto();
        void StepOver();
        void StepOut();
    }
}
