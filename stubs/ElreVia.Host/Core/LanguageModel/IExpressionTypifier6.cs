// Stand-in for the IDE's typifier of expressions and statements (PELTELOR.ElreVia.Core.LanguageModel):
// gives the parse tree its types and reports what does not fit; declaration only.
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IExpressionTypifier2
    {
        void TypifyExpression(IExpression expression);
    }

    public interface IExpressionTypifier6 : IExpressionTypifier2
    {
        void TypifyAndCheckExpression(IExpression expression, out IEnumerable<IMessage> messages);
        /// <summary>Adds the messages of the statement to those in messages (which may be null).</summary>
        void TypifyAndCheckStatement(IStatement statement, ref IEnumerable<IMessage> messages);
    }
}
