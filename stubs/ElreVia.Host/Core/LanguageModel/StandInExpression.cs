// Stand-in compiler: expressions parsed from text (identifiers, member and index access,
// dereference, THIS/SUPER, literals, calls and assignments), resolved in a context when one is given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInExpression : IExpression6
    {
        internal StandInExpression(string stText) { Text = stText; }

        internal string Text { get; }
        internal StandInIdentifierInfo Info { get; set; }

        public IIdentifierInfo IdentifierInfo => Info;

        public ICompiledType Type => Info?.CompiledType;

        public IVariable GetVariable(IScope scope) => Info?.Variable;

        public virtual ILiteralValue Literal(IScope scope) => null;

        public override string ToString() => Text;

        /// <summary>Parses an expression; text that does not parse gives an error expression.</summary>
        internal static StandInExpression Parse(string stText)
        {
            List<StandInLexer.Lexeme> tokens = StandInLexer.Tokenize(stText ?? string.Empty)
                .Where(t => t.Id != StandInLexer.Comment && t.Id != StandInLexer.DocComment && t.Id != StandInLexer.Pragma).ToList();
            int pos = 0;
            try
            {
                StandInExpression result = ParseAssignment(tokens, ref pos);
                if (result != null && pos == tokens.Count)
                    return result;
            }
            catch (FormatException)
            {
            }
            return new StandInErrorExpression(stText);
        }

        private static StandInExpression ParseAssignment(List<StandInLexer.Lexeme> t, ref int pos)
        {
            StandInExpression left = ParseOperand(t, ref pos);
            if (pos < t.Count && (t[pos].Text == ":=" || t[pos].Text == "=>" || t[pos].Text == "REF="))
            {
                Operator op = t[pos].Text == "=>" ? Operator.ASSIGN_FP : Operator.ASSIGN;
                pos++;
                int start = pos;
                StandInExpression right = ParseOperand(t, ref pos);
                while (pos < t.Count && t[pos].Id == StandInLexer.Operator && t[pos].Text != ";" && t[pos].Text != ")" && t[pos].Text != ",")
                {
                    pos++;
                    ParseOperand(t, ref pos);
                }
                // A right side with operators keeps only its text: the operands after the first
                // are parsed to move past them and are then dropped, so callers get no operator
                // structure from it, unlike a compiler that builds a node for each operation.
                string rtext = Join(t, start, pos);
                if (rtext != right.Text)
                    right = new StandInExpression(rtext);
                return new StandInAssignmentExpression(left.Text + " " + (op == Operator.ASSIGN ? ":=" : "=>") + " " + right.Text, left, right, op);
            }
            return left;
        }

        private static StandInExpression ParseOperand(List<StandInLexer.Lexeme> t, ref int pos)
        {
            if (pos >= t.Count)
                throw new FormatException();
            StandInLexer.Lexeme first = t[pos];
            StandInExpression cur;
            int start = pos;
            if (first.Id == StandInLexer.Identifier || first.Id == StandInLexer.Keyword && IsPathKeyword(first.Text))
            {
                pos++;
                string up = first.Text.ToUpperInvariant();
                cur = up == "THIS" ? new StandInThisExpression(first.Text) : up == "SUPER" ? new StandInBaseExpression(first.Text) : (StandInExpression)new StandInVariableExpression(first.Text);
            }
            else if (first.Id >= StandInLexer.Bool && first.Id <= StandInLexer.Real || first.Id == StandInLexer.Address)
            {
                pos++;
                return new StandInLiteralExpression(first.Text);
            }
            else if (first.Text == "-" && pos + 1 < t.Count && (t[pos + 1].Id == StandInLexer.Int || t[pos + 1].Id == StandInLexer.Real))
            {
                pos += 2;
                return new StandInLiteralExpression("-" + t[pos - 1].Text);
            }
            else
                throw new FormatException();
            while (pos < t.Count)
            {
                string op = t[pos].Text;
                if (op == "." && pos + 1 < t.Count && (t[pos + 1].Id == StandInLexer.Identifier || t[pos + 1].Id == StandInLexer.Keyword))
                {
                    var right = new StandInVariableExpression(t[pos + 1].Text);
                    pos += 2;
                    cur = new StandInCompoAccessExpression(Join(t, start, pos), cur, right);
                }
                else if (op == "^")
                {
                    pos++;
                    cur = new StandInDerefExpression(Join(t, start, pos), cur);
                }
                else if (op == "[" || op == "(")
                {
                    string close = op == "[" ? "]" : ")";
                    pos++;
                    var args = new List<StandInExpression>();
                    while (pos < t.Count && t[pos].Text != close)
                    {
                        int argStart = pos;
                        ParseAssignment(t, ref pos);
                        while (pos < t.Count && t[pos].Text != "," && t[pos].Text != close)
                        {
                            pos++;
                            if (pos < t.Count && t[pos].Text != "," && t[pos].Text != close)
                                ParseOperand(t, ref pos);
                        }
                        args.Add(Parse(Join(t, argStart, pos)));
                        if (pos < t.Count && t[pos].Text == ",")
                            pos++;
                    }
                    if (pos >= t.Count)
                        throw new FormatException();
                    pos++;
                    // A call gives a plain expression of its text, and the arguments parsed above
                    // are dropped, so it does not expose a callee or parameters the way a full
                    // compiler's call expression would.
                    cur = op == "[" ? new StandInIndexAccessExpression(Join(t, start, pos), cur, args.ToArray()) : new StandInExpression(Join(t, start, pos));
                }
                else
                    break;
            }
            return cur;
        }

        internal static bool IsPathKeyword(string st)
        {
            string up = st.ToUpperInvariant();
            return up == "THIS" || up == "SUPER" || up == "__SYSTEM";
        }

        private static string Join(List<StandInLexer.Lexeme> t, int from, int to)
        {
            var parts = new List<string>();
            for (int i = from; i < to; i++)
            {
                string s = t[i].Text;
                bool spaced = s == ":=" || s == "=>";
                parts.Add(spaced ? " " + s + " " : s);
            }
            return string.Concat(parts).Replace(",", ", ");
        }
    }

    internal class StandInVariableExpression : StandInExpression, IVariableExpression
    {
        internal StandInVariableExpression(string stName) : base(stName) { }
        public string Name => Text;
    }

    internal class StandInThisExpression : StandInExpression, IThisExpression
    {
        internal StandInThisExpression(string stText) : base(stText) { }
    }

    internal class StandInBaseExpression : StandInExpression, IBaseExpression
    {
        internal StandInBaseExpression(string stText) : base(stText) { }
    }

    internal class StandInErrorExpression : StandInExpression, IErrorExpression
    {
        internal StandInErrorExpression(string stText) : base(stText) { }
    }

    internal class StandInDerefExpression : StandInExpression
    {
        internal StandInDerefExpression(string stText, StandInExpression inner) : base(stText) { Inner = inner; }
        internal StandInExpression Inner { get; }
    }

    internal class StandInCompoAccessExpression : StandInExpression, ICompoAccessExpression
    {
        internal StandInCompoAccessExpression(string stText, StandInExpression left, StandInExpression right) : base(stText)
        {
            LeftExpression = left;
            RightExpression = right;
        }

        internal StandInExpression LeftExpression { get; }
        internal StandInExpression RightExpression { get; }
        public IExpression Left => LeftExpression;
        public IExpression Right => RightExpression;
    }

    internal class StandInIndexAccessExpression : StandInExpression, IIndexAccessExpression
    {
        internal StandInIndexAccessExpression(string stText, StandInExpression var, StandInExpression[] accesses) : base(stText)
        {
            VarExpression = var;
            AccessExpressions = accesses;
        }

        internal StandInExpression VarExpression { get; }
        internal StandInExpression[] AccessExpressions { get; }
        public IExpression Var => VarExpression;
        public IExpression[] Accesses => AccessExpressions;
    }

    internal class StandInLiteralExpression : StandInExpression, ILiteralValue
    {
        internal StandInLiteralExpression(string stText) : base(stText) { }

        public override ILiteralValue Literal(IScope scope) => this;

        public KindOfLiteral KindOf => GetInt(out long l) ? (l < 0 ? KindOfLiteral.Signed : KindOfLiteral.Unsigned) : KindOfLiteral.Other;

        public long SignedLong => GetInt(out long l) ? l : 0;

        public ulong UnsignedLong => GetInt(out long l) ? (ulong)l : 0;

        public bool GetInt(out long lValue)
        {
            string st = Text.Replace("_", "");
            int hash = st.IndexOf('#');
            if (hash > 0 && int.TryParse(st.Substring(0, hash), out int radix) && (radix == 2 || radix == 8 || radix == 16))
            {
                try { lValue = Convert.ToInt64(st.Substring(hash + 1), radix); return true; }
                catch (FormatException) { }
            }
            return long.TryParse(hash >= 0 ? st.Substring(hash + 1) : st, NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue);
        }
    }

    internal class StandInAssignmentExpression : StandInExpression, IAssignmentExpression
    {
        internal StandInAssignmentExpression(string stText, StandInExpression left, StandInExpression right, Operator kind) : base(stText)
        {
            LeftExpression = left;
            RightExpression = right;
            KindOf = kind;
        }

        internal StandInExpression LeftExpression { get; }
        internal StandInExpression RightExpression { get; }
        public IExpression LValue => LeftExpression;
        public IExpression RValue => RightExpression;
        public Operator KindOf { get; }
    }
}
