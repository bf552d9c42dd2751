// Stand-in for the IDE's jump statement (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IJumpStatement : IStatement { }
}
