// Stand-in for the IDE's language-model expression, version 3 (the variable it names).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IExpression3 : IExpression
    {
        IVariable GetVariable(IScope scope);
    }
}
