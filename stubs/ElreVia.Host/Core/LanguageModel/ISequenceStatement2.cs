// Stand-in for the IDE's statement sequence, version 2 (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ISequenceStatement2 : ISequenceStatement
    {
        void AcceptVisitor(ILanguageModelVisitor visitor);
    }
}
