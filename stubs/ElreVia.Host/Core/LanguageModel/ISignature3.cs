// Stand-in for the IDE's language-model signature, version 3 (the comment).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ISignature3 : ISignature
    {
        string Comment { get; }
    }
}
