// Stand-in for the IDE's variable expression (a plain identifier).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IVariableExpression : IExpression
    {
        string Name { get; }
    }
}
