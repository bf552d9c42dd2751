// Stand-in for the IDE's breakpoint position of a compiled POU (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IBreakpoint
    {
        /// <summary>Code offset in the POU.</summary>
        int Offset { get; }
        /// <summary>Code offsets where the statement may continue.</summary>
        int[] AssemblySuccessors { get; }
        /// <summary>The source position of the statement (position and length).</summary>
        ISourcePosition Position { get; }
    }
}
