// Stand-in compiler: ST statements. A statement ends at a semicolon outside parentheses and
// IF/CASE/FOR/WHILE/REPEAT blocks; it is an empty statement, a control statement (kept as text),
// or an expression statement: an assignment (":=") or an expression. A statement that does not
// parse carries a syntax error, which the stand-in precompile service reports.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal static class StandInStatementParser
    {
        private static readonly string[] s_blockStarts = { "IF", "CASE", "FOR", "WHILE", "REPEAT" };
        private static readonly string[] s_controlWords = { "IF", "CASE", "FOR", "WHILE", "REPEAT", "RETURN", "EXIT", "CONTINUE", "JMP" };
        private static readonly string[] s_operatorWords = { "AND", "OR", "XOR", "MOD", "NOT", "AND_THEN", "OR_ELSE" };
        private static readonly Regex s_attribute = new Regex(@"^\{\s*attribute\s+'([^']*)'\s*(?::=\s*'([^']*)')?\s*\}$", RegexOptions.IgnoreCase);

        internal static StandInSequenceStatement Parse(string stText)
        {
            stText = stText ?? string.Empty;
            var statements = new List<IStatement>();
            var attributes = new List<KeyValuePair<string, string>>();
            var current = new List<StandInLexer.Lexeme>();
            int nParens = 0, nBlocks = 0;
            foreach (StandInLexer.Lexeme lex in StandInLexer.Tokenize(stText))
            {
                if (lex.Id == StandInLexer.Comment || lex.Id == StandInLexer.DocComment || lex.Id == StandInLexer.RegionPragma)
                    continue;
                if (lex.Id == StandInLexer.Pragma)
                {
                    Match m = s_attribute.Match(lex.Text);
                    if (m.Success && statements.Count == 0 && current.Count == 0)
                        attributes.Add(new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Success ? m.Groups[2].Value : null));
                    continue;
                }
                string up = lex.Text.ToUpperInvariant();
                if (lex.Id == StandInLexer.Keyword && s_blockStarts.Contains(up))
                    nBlocks++;
                else if (lex.Id == StandInLexer.Keyword && up.StartsWith("END_") && s_blockStarts.Contains(up.Substring(4)) && nBlocks > 0)
                    nBlocks--;
                else if (lex.Text == "(" || lex.Text == "[")
                    nParens++;
                else if ((lex.Text == ")" || lex.Text == "]") && nParens > 0)
                    nParens--;
                else if (lex.Text == ";" && nParens == 0 && nBlocks == 0)
                {
                    statements.Add(current.Count == 0 ? new StandInEmptyStatement() : CreateStatement(stText, current));
                    current = new List<StandInLexer.Lexeme>();
                    continue;
                }
                current.Add(lex);
            }
            if (current.Count > 0)
                statements.Add(CreateStatement(stText, current));
            return new StandInSequenceStatement(stText, statements.ToArray(), attributes);
        }

        /// <summary>An expression (or assignment) with its syntax error, or null for none.</summary>
        internal static StandInExpression ParseExpression(string stText, out string stError)
        {
            List<StandInLexer.Lexeme> tokens = StandInLexer.Tokenize(stText ?? string.Empty)
                .Where(t => t.Id != StandInLexer.Comment && t.Id != StandInLexer.DocComment && t.Id != StandInLexer.Pragma && t.Id != StandInLexer.RegionPragma).ToList();
            return ParseExpression(stText ?? string.Empty, tokens, out stError);
        }

        private static IStatement CreateStatement(string stSource, List<StandInLexer.Lexeme> tokens)
        {
            string stText = Text(stSource, tokens);
            if (tokens[0].Id == StandInLexer.Keyword && s_controlWords.Contains(tokens[0].Text.ToUpperInvariant()))
                return new StandInStatement(stText, null);
            StandInExpression expr = ParseExpression(stSource, tokens, out string stError);
            return new StandInExpressionStatement(stText, expr, stError);
        }

        private static StandInExpression ParseExpression(string stSource, List<StandInLexer.Lexeme> tokens, out string stError)
        {
            int nAssign = TopLevelIndex(tokens, ":=");
            if (nAssign < 0)
            {
                stError = CheckExpression(tokens);
                if (stError != null)
                    return new StandInErrorExpression(Text(stSource, tokens));
                return Expression(stSource, tokens);
            }
            List<StandInLexer.Lexeme> left = tokens.Take(nAssign).ToList(), right = tokens.Skip(nAssign + 1).ToList();
            stError = left.Count == 0 ? "Missing variable before ':='" : CheckExpression(right) ?? CheckExpression(left);
            if (stError != null)
                return new StandInErrorExpression(Text(stSource, tokens));
            StandInExpression lvalue = Expression(stSource, left), rvalue = Expression(stSource, right);
            return new StandInAssignmentExpression(lvalue + " := " + rvalue, lvalue, rvalue, Operator.ASSIGN);
        }

        /// <summary>The operand parsed by StandInExpression where it can, else a plain expression of the text.</summary>
        private static StandInExpression Expression(string stSource, List<StandInLexer.Lexeme> tokens)
        {
            string stText = Text(stSource, tokens);
            StandInExpression expr = StandInExpression.Parse(stText);
            return expr is IErrorExpression ? new StandInExpression(stText) : expr;
        }

        /// <summary>A syntax error of an expression: none, unbalanced parentheses, missing operand or operator.</summary>
        private static string CheckExpression(List<StandInLexer.Lexeme> tokens)
        {
            if (tokens.Count == 0)
                return "Expression expected";
            int nDepth = 0;
            bool bPrevOperand = false;
            foreach (StandInLexer.Lexeme t in tokens)
            {
                string up = t.Text.ToUpperInvariant();
                bool bOperand = t.Id != StandInLexer.Operator && !(t.Id == StandInLexer.Keyword && s_operatorWords.Contains(up));
                if (t.Text == "(" || t.Text == "[")
                    nDepth++;
                else if (t.Text == ")" || t.Text == "]")
                {
                    if (--nDepth < 0)
                        return "Unexpected '" + t.Text + "'";
                }
                if (bOperand && bPrevOperand)
                    return "Operator expected before '" + t.Text + "'";
                bPrevOperand = bOperand || t.Text == ")" || t.Text == "]" || t.Text == "^";
            }
            if (nDepth != 0)
                return "Missing ')'";
            if (!bPrevOperand)
                return "Operand expected at the end";
            return null;
        }

        private static int TopLevelIndex(List<StandInLexer.Lexeme> tokens, string stOperator)
        {
            int nDepth = 0;
            for (int i = 0; i < tokens.Count; i++)
            {
                string st = tokens[i].Text;
                if (st == "(" || st == "[") nDepth++;
                else if (st == ")" || st == "]") nDepth--;
                else if (st == stOperator && nDepth == 0) return i;
            }
            return -1;
        }

        private static string Text(string stSource, List<StandInLexer.Lexeme> tokens)
        {
            if (tokens.Count == 0)
                return string.Empty;
            int nStart = tokens[0].Start, nEnd = tokens[tokens.Count - 1].Start + tokens[tokens.Count - 1].Length;
            return stSource.Substring(nStart, nEnd - nStart);
        }
    }

    /// <summary>A statement of the stand-in parser; ToString gives its text.</summary>
    internal class StandInStatement : IStatement
    {
        internal StandInStatement(string stText, string stError)
        {
            Text = stText;
            Error = stError;
        }

        internal string Text { get; }

        /// <summary>The syntax error, or null.</summary>
        internal string Error { get; }

        public override string ToString() => Text;
    }

    internal class StandInEmptyStatement : StandInStatement, IEmptyStatement
    {
        internal StandInEmptyStatement() : base(";", null) { }
    }

    internal class StandInExpressionStatement : StandInStatement, IExpressionStatement
    {
        internal StandInExpressionStatement(string stText, IExpression expression, string stError) : base(stText, stError)
        {
            Expression = expression;
        }

        public IExpression Expression { get; }
    }

    internal class StandInSequenceStatement : StandInStatement, ISequenceStatement2
    {
        internal StandInSequenceStatement(string stText, IStatement[] statements, IList<KeyValuePair<string, string>> attributes) : base(stText, null)
        {
            Statements = statements;
            Attributes = attributes;
        }

        public IStatement[] Statements { get; private set; }

        public void AddStatement(IStatement statement) => Statements = Statements.Concat(new[] { statement }).ToArray();

        /// <summary>The attribute pragmas before the first statement.</summary>
        internal IList<KeyValuePair<string, string>> Attributes { get; }

        public void AcceptVisitor(ILanguageModelVisitor visitor)
        {
            foreach (IStatement statement in Statements)
                visitor.Visit(statement);
        }
    }
}
