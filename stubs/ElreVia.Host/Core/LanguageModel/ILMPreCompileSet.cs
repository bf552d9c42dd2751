// Stand-in for the IDE's precompile set of an application or library.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILMPreCompileSet
    {
        ISignature[] AllSignaturesFlat { get; }
        IMemorySettings3 MemorySettings { get; }
    }
}
