// Stand-in for the IDE's statement sequence (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ISequenceStatement : IStatement
    {
        IStatement[] Statements { get; }
        void AddStatement(IStatement statement);
    }
}
