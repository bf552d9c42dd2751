// Stand-in for the IDE's compile utilities, version 3 (PELTELOR.ElreVia.LanguageModelUtilities);
// declaration only.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface ICompileUtilities3 : ICompileUtils
    {
        /// <summary>The signature whose call holds the stack variable; callingExpression is the call.</summary>
        ISignature GetCalledSignatureForStackVariable(IVarRef3 varRef, out IExpression callingExpression);
    }
}
