// Stand-in for the IDE's assignment expression (PELTELOR.ElreVia.Core.LanguageModel).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IAssignmentExpression : IExpression
    {
        IExpression LValue { get; }
        IExpression RValue { get; }
        Operator KindOf { get; }
    }
}
