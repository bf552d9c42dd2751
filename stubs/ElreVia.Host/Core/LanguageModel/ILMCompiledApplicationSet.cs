// Stand-in for the IDE's compiled application set that build checks get.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILMCompiledApplicationSet
    {
        ISignature[] AllSignaturesFlat { get; }
    }
}
