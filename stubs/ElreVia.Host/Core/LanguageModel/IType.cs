// Stand-in for the IDE's language-model type (PELTELOR.ElreVia.Core.LanguageModel).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IType
    {
        TypeClass Class { get; }
    }
}
