// Stand-in for the IDE's expression qualified by a scope (e.g. a global ".x") (PELTELOR.ElreVia.Core.LanguageModel);
// declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IPoolScopeExpression : IExpression
    {
        IExpression Base { get; }
    }
}
