// Stand-in for the IDE's compile context, versions 19 and 20 (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompileContext19 : ICompileContext12
    {
        /// <summary>True when the last online change only changed code (no data layout).</summary>
        bool bFastOnlineChange { get; }
    }

    public interface ICompileContext20 : ICompileContext19
    {
        /// <summary>The scope in which an expression is evaluated online in the POU's code.</summary>
        IScope CreateOnlineExpressionScope(int nSignatureId);
    }
}
