// Stand-in for the IDE's breakpoint position, version 4 (PELTELOR.ElreVia.Core.LanguageModel):
// with its try/catch scope; declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IBreakpoint4 : IBreakpoint
    {
        /// <summary>The try/catch block the statement lies in (0: none).</summary>
        int TryCatchId { get; }
    }
}
