// Stand-in for the IDE's language-model builder.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelBuilder
    {
    }
}
