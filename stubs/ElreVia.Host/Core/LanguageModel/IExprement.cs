// Stand-in for the IDE's base of expressions and statements found at a source position.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IExprement
    {
    }
}
