// Stand-in for the IDE's compile scope (signatures by id).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IScope
    {
        ISignature this[int nSignatureId] { get; }
    }
}
