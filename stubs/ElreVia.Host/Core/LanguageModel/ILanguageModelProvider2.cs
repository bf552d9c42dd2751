// Stand-in for the IDE's language model provider, version 2.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelProvider2 : ILanguageModelProvider
    {
        bool NeedsContextForLanguageModelProvision { get; }
    }
}
