// Stand-in for the IDE's language-model builder, version 4 (PELTELOR.ElreVia.Core.LanguageModel):
// parses expressions and statements and builds statements; declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelBuilder4 : ILanguageModelBuilder3
    {
        IExpression ParseExpression(string stExpression, bool bAllowPragmas);
        IStatement CreateExpressionStatement(IExpression expression);
        IStatement CreatePragmaStatement2(ISourcePosition position, string stPragma);
        ISequenceStatement CreateSequenceStatement(ISourcePosition position);
    }
}
