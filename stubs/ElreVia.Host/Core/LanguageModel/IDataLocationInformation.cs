// Stand-in for the IDE's location of a code position in a compiled POU instance
// (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IDataLocationInformation
    {
        ICompiledPOU CompiledPOU { get; }
        IBreakpoint Breakpoint { get; }
        IVarRef VarRef { get; }
        ISourcePosition SourcePosition { get; }
        string InstancePath { get; }
        string EditorInstancePath { get; }
    }
}
