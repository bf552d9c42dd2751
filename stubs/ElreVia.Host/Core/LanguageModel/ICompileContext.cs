// Stand-in for the IDE's compile context of an application.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompileContext : ICompileContextCommon
    {
        IScope CreateGlobalIScope();
        /// <summary>The scope of the POU with that signature id.</summary>
        IScope CreateIScope(int nSignatureId);
        ICodegenerator Codegenerator { get; }
        /// <summary>The compiled POU of an object, or null.</summary>
        ICompiledPOU GetCompiledPOU(System.Guid objectGuid);
        /// <summary>The breakpoint position at a code address, with its POU; null when there is none.</summary>
        IBreakpoint GetBreakpointByCodePosition(ushort area, uint offset, out ICompiledPOU compiledPOU);
    }
}
