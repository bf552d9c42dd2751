// Stand-in for the IDE's expression statement (an assignment or a call standing as a statement).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IExpressionStatement : IStatement
    {
        IExpression Expression { get; }
    }
}
