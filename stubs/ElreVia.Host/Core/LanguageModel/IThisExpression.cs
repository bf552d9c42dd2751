// Stand-in for the IDE's THIS expression.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IThisExpression : IExpression
    {
    }
}
