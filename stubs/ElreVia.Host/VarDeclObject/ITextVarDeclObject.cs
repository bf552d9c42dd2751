// Stand-in for the IDE's textual declaration part of a POU (PELTELOR.ElreVia.VarDeclObject).
using PELTELOR.ElreVia.TextDocument;

namespace PELTELOR.ElreVia.VarDeclObject
{
    public interface ITextVarDeclObject : IVarDeclObject
    {
        ITextDocument TextDocument { get; }
    }
}
