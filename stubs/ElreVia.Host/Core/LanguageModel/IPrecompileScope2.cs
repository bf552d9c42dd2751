// Stand-in for the IDE's precompile scope, version 2.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IPrecompileScope2 : IScope
    {
        ISignature FindSignatureGlobal(string stName);
        IScope NewLocalScope(ISignature signature);
    }
}
