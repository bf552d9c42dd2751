// Stand-in for the IDE's language-model builder, version 3 (parsing of ST snippets).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelBuilder3 : ILanguageModelBuilder
    {
        /// <summary>The statements of an ST snippet; the stand-in ignores the flag.</summary>
        ISequenceStatement ParseSTSnippet(string stSnippet, bool bFlag);
    }
}
