// Stand-in for the IDE's return statement (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IReturnStatement : IStatement { }
}
