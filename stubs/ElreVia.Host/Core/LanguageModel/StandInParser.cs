// Stand-in compiler: the IEC parser of operands on the stand-in scanner (IParser).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    /// <summary>The stand-in parser: operands (a, a.b, a[i], a.b[i].c) at the scanner's position.</summary>
    internal sealed class StandInParser : IParser2
    {
        private readonly StandInScanner _scanner;

        public StandInParser(StandInScanner scanner)
        {
            _scanner = scanner;
        }

        public ISequenceStatement ParseStatement() => StandInStatementParser.Parse(_scanner.Text.Substring(_scanner.CurrentOffset));

        public IExpression ParseExpression() => StandInStatementParser.ParseExpression(_scanner.Text.Substring(_scanner.CurrentOffset), out string stError);

        public IExpression ParseOperand()
        {
            int nStart = _scanner.CurrentOffset;
            IToken token;
            if (_scanner.Match(TokenType.Identifier, true, out token) == 0)
                return null;
            int nEnd = token.Offset + token.Length;
            while (true)
            {
                if (_scanner.Match(TokenType.Dot, true, out token) > 0)
                {
                    if (_scanner.Match(TokenType.Identifier, true, out token) == 0)
                        return null;
                    nEnd = token.Offset + token.Length;
                }
                else if (_scanner.Match(TokenType.LeftBracket, true, out token) > 0)
                {
                    int depth = 1;
                    while (depth > 0)
                    {
                        TokenType type = _scanner.GetNext(out token);
                        if (type == TokenType.EOF)
                            return null;
                        if (type == TokenType.LeftBracket) depth++;
                        if (type == TokenType.RightBracket) depth--;
                    }
                    nEnd = token.Offset + token.Length;
                }
                else
                    break;
            }
            _scanner.MoveTo(nEnd);
            StandInExpression expr = StandInExpression.Parse(_scanner.Text.Substring(nStart, nEnd - nStart));
            return expr is IErrorExpression ? null : expr;
        }
    }
}
