// Stand-in for the IDE's answer to "what does this identifier name".
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IIdentifierInfo
    {
        string Name { get; }
        ISignature Signature { get; }
        ISignature ContainingSignature { get; }
        IVariable Variable { get; }
        IType Type { get; }
        IdentifierInfoFlag Flags { get; }
    }
}
