namespace ELREVIA.WhiteParseTrees
{
    using System;
    using System.Collections.Generic;
    using PELTELOR.ElreVia.Core.Components;

    /// <summary>
    /// Splits structured text into white statements without losing a character: each statement
    /// takes the blanks before it; a statement ends at a semicolon outside parentheses, strings,
    /// comments, pragmas and IF/CASE/FOR/WHILE/REPEAT blocks; a pragma, a comment or a semicolon
    /// at the start of a statement stands as a statement of its own; the blanks after the last
    /// statement form the final statement.
    /// </summary>
    [TypeGuid("{B2CB0993-FA67-442C-AA9C-BB2D855F8AC9}")]
    public class WhiteParserService : IWhiteParserService
    {
        private static readonly string[] s_blockStarts = { "IF", "CASE", "FOR", "WHILE", "REPEAT" };

        public IEnumerable<IWhiteStatement> ParseStImplementation(string stText)
        {
            // Null input is treated as empty, which gives a single final statement with empty
            // text.
            string st = stText ?? string.Empty;
            var result = new List<IWhiteStatement>();
            int nStart = 0, i = 0;
            while (true)
            {
                // The start mark stays put here, so these blanks become the head of the next item.
                while (i < st.Length && char.IsWhiteSpace(st[i]))
                    i++;
                if (i >= st.Length)
                {
                    // Added even when nothing is left, so text ending right after a semicolon
                    // still closes with an empty final statement.
                    result.Add(new FinalStatement(st.Substring(nStart)));
                    return result;
                }
                if (st[i] == ';')
                {
                    // The pre-increment moves past the semicolon first, so the text takes it: for
                    // "  ;" the empty statement is all three characters.
                    result.Add(new EmptyStatement(st.Substring(nStart, ++i - nStart)));
                }
                else if (st[i] == '{' || IsAt(st, i, "(*") || IsAt(st, i, "//"))
                {
                    // Both flags are read before the cursor moves. A "(*" comment, or a "//"
                    // comment without a third slash, becomes a plain comment.
                    bool bPragma = st[i] == '{', bDocu = IsAt(st, i, "///");
                    i = SkipSpecial(st, i);
                    string stItem = st.Substring(nStart, i - nStart);
                    result.Add(bPragma ? new PragmaStatement(stItem) : bDocu ? new DocuCommentStatement(stItem) : (IWhiteStatement)new CommentStatement(stItem));
                }
                else
                {
                    i = SkipStatement(st, i);
                    result.Add(new Statement(st.Substring(nStart, i - nStart)));
                }
                nStart = i;
            }
        }

        /// <summary>End of the statement at i: after its semicolon, or the end of the text.</summary>
        private static int SkipStatement(string st, int i)
        {
            // The counters keep a semicolon inside brackets or an open block from ending the
            // statement. Round and square brackets share one counter.
            int nParens = 0, nBlocks = 0;
            while (i < st.Length)
            {
                char c = st[i];
                if (c == '{' || c == '\'' || c == '"' || IsAt(st, i, "(*") || IsAt(st, i, "//"))
                {
                    i = SkipSpecial(st, i);
                    continue;
                }
                if (char.IsLetter(c) || c == '_')
                {
                    int nWord = i;
                    while (i < st.Length && (char.IsLetterOrDigit(st[i]) || st[i] == '_'))
                        i++;
                    string stWord = st.Substring(nWord, i - nWord).ToUpperInvariant();
                    // Whole words are read, so IFX or MY_IF are not keywords. For "IF a THEN b :=
                    // 1; END_IF;", IF raises the count to 1, the inner semicolon is passed over,
                    // END_IF lowers it to 0, and the last semicolon ends the statement.
                    if (Array.IndexOf(s_blockStarts, stWord) >= 0)
                        nBlocks++;
                    else if (stWord.StartsWith("END_") && Array.IndexOf(s_blockStarts, stWord.Substring(4)) >= 0 && nBlocks > 0)
                        nBlocks--;
                    continue;
                }
                // The cursor moves before the tests, so the break returns the position just after
                // the semicolon. Unmatched closing brackets are ignored.
                i++;
                if (c == '(' || c == '[') nParens++;
                else if ((c == ')' || c == ']') && nParens > 0) nParens--;
                else if (c == ';' && nParens == 0 && nBlocks == 0) break;
            }
            return i;
        }

        /// <summary>End of the pragma, comment or string literal that starts at i.</summary>
        private static int SkipSpecial(string st, int i)
        {
            // Each form runs to the end of the text when its closing mark is missing. A "//"
            // comment takes its newline with it. The "*)" search starts after the opening pair, so
            // "(*)" does not close itself.
            int nEnd;
            if (st[i] == '{')
                return (nEnd = st.IndexOf('}', i)) < 0 ? st.Length : nEnd + 1;
            if (IsAt(st, i, "(*"))
                return (nEnd = st.IndexOf("*)", i + 2, StringComparison.Ordinal)) < 0 ? st.Length : nEnd + 2;
            if (IsAt(st, i, "//"))
                return (nEnd = st.IndexOf('\n', i)) < 0 ? st.Length : nEnd + 1;

            char q = st[i];
            nEnd = i + 1;
            // A dollar sign takes the next character along, so $' does not end a quoted string:
            // for 'a$'b' the scan stops at index 5 and returns 6.
            while (nEnd < st.Length && st[nEnd] != q)
                nEnd += st[nEnd] == '$' ? 2 : 1;
            return Math.Min(nEnd + 1, st.Length);
        }

        private static bool IsAt(string st, int i, string stWhat) => string.CompareOrdinal(st, i, stWhat, 0, stWhat.Length) == 0;

        private class Statement : IWhiteStatement
        {
            private readonly string _stText;
            public Statement(string stText) { _stText = stText; }
            public override string ToString() => _stText;
        }

        private class EmptyStatement : Statement, IWhiteEmptyStatement { public EmptyStatement(string st) : base(st) { } }

        private class PragmaStatement : Statement, IWhitePragmaStatement { public PragmaStatement(string st) : base(st) { } }

        private class CommentStatement : Statement, IWhiteCommentStatement { public CommentStatement(string st) : base(st) { } }

        private class DocuCommentStatement : Statement, IWhiteDocuCommentStatement { public DocuCommentStatement(string st) : base(st) { } }

        private class FinalStatement : Statement, IWhiteFinalStatement { public FinalStatement(string st) : base(st) { } }
    }
}
