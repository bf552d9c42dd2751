// Stand-in for the IDE's language-model utilities (PELTELOR.ElreVia.LanguageModelUtilities).
namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface ILanguageModelUtilities
    {
        ICompileUtils CompileUtils { get; }
        IPreCompileUtilities PreCompileUtils { get; }
    }

    public interface ILanguageModelUtilities2 : ILanguageModelUtilities
    {
    }
}
