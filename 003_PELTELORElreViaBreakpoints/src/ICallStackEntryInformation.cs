namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>
    /// Location information that belongs to one entry of the online call stack.
    /// </summary>
    public interface ICallStackEntryInformation
    {
        /// <summary>Index of the entry in the call stack, 0 for the innermost frame.</summary>
        int CallStackEntryIndex { get; }
    }
}
