// Stand-in for the IDE's breakpoint positions of a compiled POU (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IBreakpointList
    {
        IBreakpoint[] Breakpoints { get; }
        /// <summary>The breakpoint of the statement at the source position, or null.</summary>
        IBreakpoint FindBySourcePosition(ISourcePosition sourcePosition);
    }
}
