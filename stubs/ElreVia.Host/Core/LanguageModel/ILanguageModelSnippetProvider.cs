// Stand-in for the IDE's provider of language-model snippets (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelSnippetProvider { }
}
