// Stand-in for the IDE's index access expression (a[i]).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IIndexAccessExpression : IExpression
    {
        IExpression Var { get; }
        IExpression[] Accesses { get; }
    }
}
