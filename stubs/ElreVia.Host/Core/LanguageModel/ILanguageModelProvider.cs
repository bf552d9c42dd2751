// Stand-in for the IDE's language-model provider (PELTELOR.ElreVia.Core.LanguageModel): an object
// that hands the compiler its code as <language-model> XML.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelProvider
    {
        /// <summary>The language model XML, or null/empty for none.</summary>
        string GetLanguageModel();
    }
}
