// Stand-in for the IDE's language model creator service.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILMCreatorService
    {
        ILanguageModelBuilder CreateLanguageModelBuilder();
    }
}
