// Stand-in for the IDE's output assignment expression (=>) (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IOutputAssignmentExpression : IExpression { }
}
