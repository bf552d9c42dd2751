// Stand-in for the IDE's expression, version 5 (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IExpression5 : IExpression3 { }
}
