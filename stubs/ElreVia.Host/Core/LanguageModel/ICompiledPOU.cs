// Stand-in for the IDE's compiled POU (PELTELOR.ElreVia.Core.LanguageModel): its code location and
// signature; declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompiledPOU
    {
        int SignatureId { get; }
        string Name { get; }
        ICompiledCode CompiledCode { get; }
        /// <summary>The positions in the POU where a breakpoint can be set.</summary>
        IBreakpointList BreakpointList { get; }
    }

    public interface ICompiledPOU4 : ICompiledPOU
    {
        /// <summary>The object the POU was compiled from.</summary>
        System.Guid ObjectGuid { get; }
    }

    public interface ICompiledPOU10 : ICompiledPOU4
    {
    }
}
