// Stand-in for the IDE's error expression (text that does not parse).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IErrorExpression : IExpression
    {
    }
}
