// Stand-in for the IDE's language-model signature, version 4 (no further members used).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ISignature4 : ISignature
    {
    }
}
