// Stand-in for the IDE's language-model signature, version 6 (precompile parent and base).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ISignature6 : ISignature3
    {
        int PrecompileParentId { get; }
        int PrecompileBaseSignatureId { get; }
    }
}
