// Stand-in for the IDE's IF statement (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IIfStatement : IStatement { }
}
