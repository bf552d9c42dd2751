using System;
using System.Drawing;

namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>
    /// A breakpoint of the breakpoint manager: a statement of an object (position and length) in an
    /// application.
    /// </summary>
    public interface IBP
    {
        long Position { get; }
        int Length { get; }
        bool IsEnabled { get; }
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        Guid ApplicationGuid { get; }
    }

    public interface IBP4 : IBP
    {
        /// <summary>True for an execution point that only records when it is passed.</summary>
        bool Watchpoint { get; }
        DateTime LastExecuted { get; }
    }

    public interface IBP5 : IBP4
    {
        /// <summary>True for a breakpoint on a variable (Data names it) rather than on a statement.</summary>
        bool IsDataBreakpoint();
        bool Visible { get; }
        Image BPImage { get; }
        string Data { get; }
        /// <summary>The tasks the breakpoint halts in; null for any task.</summary>
        string[] Tasks { get; }
        int CurrentHitCount { get; }
        string Condition { get; }
    }

    public interface IBP6 : IBP5
    {
        /// <summary>The instances the breakpoint halts in; empty for any instance.</summary>
        string[] InstancePaths { get; }
    }

    public interface IBP8 : IBP6
    {
        /// <summary>The object whose compiled code holds the breakpoint.</summary>
        Guid CompiledPOUGuid { get; }
    }
}
