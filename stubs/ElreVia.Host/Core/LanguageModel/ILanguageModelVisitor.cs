// Stand-in for the IDE's visitor of language-model statements (PELTELOR.ElreVia.Core.LanguageModel).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelVisitor
    {
        /// <summary>Called by ISequenceStatement2.AcceptVisitor for each statement of the sequence, in order.</summary>
        void Visit(IStatement statement);
    }
}
