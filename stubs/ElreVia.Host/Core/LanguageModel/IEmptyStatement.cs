// Stand-in for the IDE's empty statement (a semicolon alone); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IEmptyStatement : IStatement
    {
    }
}
