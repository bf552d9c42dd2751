// Stand-in for the IDE's variable declaration list statement (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IVariableDeclarationListStatement : IStatement { }
}
