// Stand-in for the IDE's declaration part of a POU (PELTELOR.ElreVia.VarDeclObject).
namespace PELTELOR.ElreVia.VarDeclObject
{
    public interface IVarDeclObject
    {
        string GetDeclarationSnippet();
    }
}
