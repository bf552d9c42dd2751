// Stand-in for the IDE's SUPER expression.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IBaseExpression : IExpression
    {
    }
}
