// Stand-in for the IDE's precompile scope (PELTELOR.ElreVia.Core.LanguageModel): names looked up in
// an application's precompiled signatures.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IPrecompileScope : IScope
    {
        /// <summary>The POU or type of that name (upper case), or null.</summary>
        ISignature FindSignatureGlobal(string stName);
    }
}
