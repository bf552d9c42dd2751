// Stand-in compiler: the language-model builder (parsing of expressions).
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInLanguageModelBuilder : ILanguageModelBuilder11
    {
        public IExpression ParseExpression(string stExpression) => StandInExpression.Parse(stExpression);

        public ISourcePosition CreateSourcePosition(int nProjectHandle, System.Guid objectGuid, long nPosition, short nPositionOffset, short nLength)
            => new SourcePosition(nProjectHandle, objectGuid, nPosition, nPositionOffset, nLength);

        public IExpression ParseExpression(string stExpression, bool bAllowPragmas) => StandInExpression.Parse(stExpression);

        public IStatement CreateExpressionStatement(IExpression expression) => new StandInExpressionStatement(expression + ";", expression, null);

        public IStatement CreatePragmaStatement2(ISourcePosition position, string stPragma) => new StandInPragmaStatement(stPragma);

        public ISequenceStatement CreateSequenceStatement(ISourcePosition position) => new StandInBuiltSequenceStatement();

        public ICompiledType CreateSimpleType(TypeClass typeClass) => new StandInType(typeClass.ToString().ToUpperInvariant(), null);

        public IExpression CreateThisExpression(ISourcePosition position) => StandInExpression.Parse("THIS");

        public IExpression CreateGlobalScopeExpression(ISourcePosition position, IExpression expression) => new StandInBuiltExpression("." + expression);

        /// <summary>Builds the expression's text: ADR(x), a = b, (a AND b), (a OR b).</summary>
        public IOperatorExpression CreateOperatorExpression(ISourcePosition position, Operator op, params IExpression[] operands)
        {
            switch (op)
            {
                case Operator.Address: return new StandInBuiltExpression("ADR(" + operands[0] + ")");
                case Operator.Equal: return new StandInBuiltExpression(operands[0] + " = " + operands[1]);
                case Operator.And: return new StandInBuiltExpression("(" + operands[0] + ") AND (" + operands[1] + ")");
                case Operator.Or: return new StandInBuiltExpression(operands[0] + " OR " + operands[1]);
                default: throw new System.NotSupportedException(op.ToString());
            }
        }

        /// <summary>The stand-in's built expressions carry no type.</summary>
        public void SetType(IExpression expression, ICompiledType type) { }

        public ISequenceStatement ParseSTSnippet(string stSnippet, bool bFlag) => StandInStatementParser.Parse(stSnippet);

        public ISequenceStatement ParseSTSnippet(string stSnippet) => StandInStatementParser.Parse(stSnippet);

        public IEnumerable<KeyValuePair<string, string>> GetAttributesDefinedAtTopOfSequence(ISequenceStatement sequence)
            => (sequence as StandInSequenceStatement)?.Attributes ?? new KeyValuePair<string, string>[0];
    }
}
