// Stand-in for the IDE's dereference expression ("p^") (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IDeRefAccessExpression : IExpression
    {
        IExpression Base { get; }
    }
}
