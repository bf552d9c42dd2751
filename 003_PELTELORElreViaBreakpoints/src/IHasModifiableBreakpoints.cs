namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>
    /// An editor whose cursor position differs from the position breakpoints are stored under.
    /// </summary>
    public interface IHasModifiableBreakpoints
    {
        /// <summary>The position a breakpoint at the cursor position is stored under.</summary>
        long ModifyPositionForBreakpoint(long nPosition);

        /// <summary>Shows the breakpoint position in the editor.</summary>
        void SelectPositionForBreakpoint(long nPosition, int nLength);
    }
}
