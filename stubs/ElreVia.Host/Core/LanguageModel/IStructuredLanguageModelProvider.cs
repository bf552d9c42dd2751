// Stand-in for the IDE's marker of objects that provide structured language model.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IStructuredLanguageModelProvider
    {
    }
}
