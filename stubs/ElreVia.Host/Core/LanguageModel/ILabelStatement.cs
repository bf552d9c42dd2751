// Stand-in for the IDE's label statement (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILabelStatement : IStatement { }
}
