namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>Sets or clears the breakpoint at the cursor of the front editor.</summary>
    internal static class BreakpointToggler
    {
        /// <summary>
        /// Clears the breakpoint at the cursor; where there is none, sets and enables one at the
        /// statement of the cursor.
        /// </summary>
        internal static void ToggleBreakpoint()
        {
            IBP current = Common.FindCurrentBreakpoint();
            if (current != null)
            {
                APEnvironment.BPMgr.ClearBreakpoint(current);
                return;
            }
            IBP breakpoint = NewBreakpointCommand.FindSuitableBreakpoint();
            if (breakpoint == null)
                throw new System.InvalidOperationException(Strings.NoBreakpointAtCursor);
            if (APEnvironment.BPMgr.SetBreakpoint(breakpoint))
                APEnvironment.BPMgr.EnableBreakpoint(breakpoint);
        }
    }
}
