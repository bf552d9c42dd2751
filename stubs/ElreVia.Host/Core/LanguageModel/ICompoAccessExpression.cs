// Stand-in for the IDE's component access expression (a.b).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompoAccessExpression : IExpression
    {
        IExpression Left { get; }
        IExpression Right { get; }
    }
}
