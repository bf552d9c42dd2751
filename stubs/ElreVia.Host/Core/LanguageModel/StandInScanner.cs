// Stand-in compiler: the IEC scanner that the parts' checkers use (IScanner), on top of the shared
// StandInLexer: identifiers, keywords, integer/TIME/LTIME literals, operators (the keywords of the
// POU kinds among them), pragmas, whitespace (when asked for) and the end of the text; with the
// values of integer and duration literals.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal sealed class StandInToken : IToken
    {
        public StandInToken(TokenType type, int nOffset, string stText)
        {
            Type = type;
            Offset = nOffset;
            Text = stText;
        }

        public TokenType Type { get; }
        public int Offset { get; }
        public int Length => Text.Length;
        public long Position => Offset;

        public int PositionOffset => Offset;
        public string Text { get; }
        public override string ToString() => Type + " '" + Text + "'";
    }

    internal sealed class StandInScanner : IScanner
    {
        private List<StandInToken> _tokens;
        private int _nPos;
        private string _stText;

        public StandInScanner(string stText)
        {
            Initialize(stText);
        }

        public bool IncludeWhitespaces { get; set; }

        public bool AllowMultipleUnderlines { get; set; }

        public string GetPragma(IToken token)
        {
            string st = ((StandInToken)token).Text;
            return st.Length >= 2 && st[0] == '{' && st[st.Length - 1] == '}' ? st.Substring(1, st.Length - 2) : st;
        }

        internal string Text => _stText;

        /// <summary>Offset in the text of the next token that GetNext returns.</summary>
        internal int CurrentOffset
        {
            get
            {
                int n = _nPos;
                while (!IncludeWhitespaces && n < _tokens.Count && IsBlank(_tokens[n]))
                    n++;
                return n < _tokens.Count ? _tokens[n].Offset : _stText.Length;
            }
        }

        public void Initialize(string stText)
        {
            _stText = stText ?? string.Empty;
            _tokens = new List<StandInToken>();
            _nPos = 0;
            int nEnd = 0;
            foreach (StandInLexer.Lexeme lex in StandInLexer.Tokenize(_stText))
            {
                if (lex.Start > nEnd)
                    _tokens.Add(new StandInToken(TokenType.Whitespace, nEnd, _stText.Substring(nEnd, lex.Start - nEnd)));
                _tokens.Add(new StandInToken(Map(lex), lex.Start, lex.Text));
                nEnd = lex.Start + lex.Length;
            }
            if (_stText.Length > nEnd)
                _tokens.Add(new StandInToken(TokenType.Whitespace, nEnd, _stText.Substring(nEnd)));
        }

        public void SetPosition(IToken token)
        {
            int n = _tokens.IndexOf(token as StandInToken);
            if (n >= 0)
                _nPos = n;
        }

        public TokenType GetNext(out IToken token)
        {
            while (_nPos < _tokens.Count)
            {
                StandInToken t = _tokens[_nPos++];
                if (IncludeWhitespaces || !IsBlank(t))
                {
                    token = t;
                    return t.Type;
                }
            }
            token = new StandInToken(TokenType.EOF, _stText.Length, string.Empty);
            return TokenType.EOF;
        }

        public int Match(TokenType type, bool bMoveOn, out IToken token)
        {
            int nSaved = _nPos;
            if (GetNext(out token) == type && token.Length > 0)
            {
                if (!bMoveOn)
                    _nPos = nSaved;
                return token.Length;
            }
            _nPos = nSaved;
            return 0;
        }

        /// <summary>Moves to the first token at or after the offset.</summary>
        internal void MoveTo(int nOffset)
        {
            _nPos = 0;
            while (_nPos < _tokens.Count && _tokens[_nPos].Offset < nOffset)
                _nPos++;
        }

        public string GetIdentifier(IToken token) => token.Type == TokenType.Identifier ? ((StandInToken)token).Text : null;

        public string GetTokenText(IToken token) => ((StandInToken)token).Text;

        /// <summary>The kind of POU a keyword such as PROGRAM declares; the stand-in knows no other operators.</summary>
        public Operator GetOperator(IToken token) => s_pouOperators.TryGetValue(((StandInToken)token).Text, out Operator op) ? op : Operator.None;

        private static readonly Dictionary<string, Operator> s_pouOperators = new Dictionary<string, Operator>(StringComparer.OrdinalIgnoreCase)
        {
            ["PROGRAM"] = Operator.Program, ["FUNCTION_BLOCK"] = Operator.FunctionBlock, ["FUNCTION"] = Operator.Function,
            ["METHOD"] = Operator.Method, ["PROPERTY"] = Operator.Property
        };

        public void GetInteger(IToken token, out ulong ulValue, out bool bNegated, out Operator typeOperator, out bool bError)
        {
            ulValue = 0;
            bNegated = false;
            typeOperator = Operator.None;
            bError = true;
            string st = ((StandInToken)token).Text.Replace("_", "");
            int hash = st.IndexOf('#');
            if (hash > 0 && !char.IsDigit(st[0]))
                st = st.Substring(hash + 1);
            if (st.StartsWith("-") || st.StartsWith("+"))
            {
                bNegated = st[0] == '-';
                st = st.Substring(1);
            }
            int radix = 10;
            hash = st.IndexOf('#');
            if (hash > 0)
            {
                if (!int.TryParse(st.Substring(0, hash), out radix) || (radix != 2 && radix != 8 && radix != 16))
                    return;
                st = st.Substring(hash + 1);
            }
            if (st.Length == 0)
                return;
            try
            {
                ulValue = Convert.ToUInt64(st, radix);
                bError = false;
            }
            catch (FormatException) { }
            catch (OverflowException) { }
            catch (ArgumentException) { }
        }

        public void GetDuration(IToken token, out uint uiDuration, out bool bError)
        {
            uiDuration = 0;
            bError = !TryParseDurationNs(((StandInToken)token).Text, out decimal ns) || ns < 0 || ns / 1000000m > uint.MaxValue;
            if (!bError)
                uiDuration = (uint)decimal.Floor(ns / 1000000m);
        }

        public void GetLDuration(IToken token, out ulong ulDuration, out bool bError)
        {
            ulDuration = 0;
            bError = !TryParseDurationNs(((StandInToken)token).Text, out decimal ns) || ns < 0 || ns > ulong.MaxValue;
            if (!bError)
                ulDuration = (ulong)decimal.Floor(ns);
        }

        /// <summary>The value of T#/TIME#/LT#/LTIME# text in ns, e.g. T#1s500ms = 1500000000.</summary>
        private static bool TryParseDurationNs(string stLiteral, out decimal ns)
        {
            ns = 0;
            int hash = stLiteral.IndexOf('#');
            string st = stLiteral.Substring(hash + 1).Replace("_", "").ToLowerInvariant();
            bool bNegative = st.StartsWith("-");
            if (bNegative)
                st = st.Substring(1);
            int i = 0;
            if (st.Length == 0)
                return false;
            while (i < st.Length)
            {
                int start = i;
                while (i < st.Length && (char.IsDigit(st[i]) || st[i] == '.'))
                    i++;
                if (start == i || !decimal.TryParse(st.Substring(start, i - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal value))
                    return false;
                int unitStart = i;
                while (i < st.Length && char.IsLetter(st[i]))
                    i++;
                switch (st.Substring(unitStart, i - unitStart))
                {
                    case "d": ns += value * 86400000000000m; break;
                    case "h": ns += value * 3600000000000m; break;
                    case "m": ns += value * 60000000000m; break;
                    case "s": ns += value * 1000000000m; break;
                    case "ms": ns += value * 1000000m; break;
                    case "us": ns += value * 1000m; break;
                    case "ns": ns += value; break;
                    default: return false;
                }
            }
            if (bNegative)
                ns = -ns;
            return true;
        }

        private static bool IsBlank(StandInToken t) => t.Type == TokenType.Whitespace || t.Type == TokenType.Comment;

        private static TokenType Map(StandInLexer.Lexeme lex)
        {
            switch (lex.Id)
            {
                case StandInLexer.Identifier: return TokenType.Identifier;
                case StandInLexer.Keyword: return s_pouOperators.ContainsKey(lex.Text) ? TokenType.Operator : TokenType.Keyword;
                case StandInLexer.Bool: return TokenType.Keyword;
                case StandInLexer.Int: return TokenType.IntegerLiteral;
                case StandInLexer.Real: return TokenType.RealLiteral;
                case StandInLexer.String:
                case StandInLexer.WString: return TokenType.StringLiteral;
                case StandInLexer.Duration:
                    return lex.Text.StartsWith("LT", StringComparison.OrdinalIgnoreCase) ? TokenType.LTimeLiteral : TokenType.TimeLiteral;
                case StandInLexer.Comment:
                case StandInLexer.DocComment: return TokenType.Comment;
                case StandInLexer.Pragma:
                case StandInLexer.RegionPragma: return TokenType.Pragma;
                case StandInLexer.Operator:
                    switch (lex.Text)
                    {
                        case ".": return TokenType.Dot;
                        case ",": return TokenType.Comma;
                        case ":": return TokenType.Colon;
                        case ";": return TokenType.Semicolon;
                        case "(": return TokenType.LeftParenthesis;
                        case ")": return TokenType.RightParenthesis;
                        case "[": return TokenType.LeftBracket;
                        case "]": return TokenType.RightBracket;
                        default: return TokenType.Operator;
                    }
                default: return TokenType.Error;
            }
        }
    }
}
