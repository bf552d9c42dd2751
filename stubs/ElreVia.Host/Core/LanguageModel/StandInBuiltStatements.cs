// Stand-in compiler: statements and expressions that the language-model builder (versions 4 and
// 9) builds, as opposed to those parsed from a text; ToString gives their ST text.
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInBuiltSequenceStatement : StandInStatement, ISequenceStatement
    {
        private readonly List<IStatement> _statements = new List<IStatement>();

        internal StandInBuiltSequenceStatement() : base(string.Empty, null) { }

        public IStatement[] Statements => _statements.ToArray();

        public void AddStatement(IStatement statement) => _statements.Add(statement);

        public override string ToString() => string.Join(" ", _statements.Select(s => s.ToString()));
    }

    /// <summary>An expression the builder made from others (its text is the expression).</summary>
    internal class StandInBuiltExpression : StandInExpression, IOperatorExpression
    {
        internal StandInBuiltExpression(string stText) : base(stText) { }
    }

    internal class StandInPragmaStatement : StandInStatement
    {
        internal StandInPragmaStatement(string stPragma) : base("{" + stPragma + "}", null) { }
    }
}
