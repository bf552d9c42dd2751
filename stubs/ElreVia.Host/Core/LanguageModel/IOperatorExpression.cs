// Stand-in for the IDE's operator expression (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IOperatorExpression : IExpression { }
}
