// Stand-in for the IDE's language-model expression (PELTELOR.ElreVia.Core.LanguageModel).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IExpression : IExprement
    {
        ICompiledType Type { get; }
        ILiteralValue Literal(IScope scope);
    }
}
