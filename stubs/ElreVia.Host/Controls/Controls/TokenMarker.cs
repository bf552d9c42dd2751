// Stand-in for the vendor text editor's token marker: splits the editor's lines into structured
// text tokens (the stand-in lexer) and walks them forwards or backwards across lines.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Controls.Controls
{
    public class TokenMarker
    {
        private string _text;
        private List<Token>[] _lines;

        public static string GetTokenText(SynEdControl syned, int nLine, Token token)
        {
            string[] lines = syned.Lines;
            if (nLine < 0 || nLine >= lines.Length)
                return string.Empty;
            string line = lines[nLine];
            int start = Math.Min(token.Offset, line.Length);
            return line.Substring(start, Math.Min(token.Length, line.Length - start));
        }

        /// <summary>The tokens of a line.</summary>
        public Token[] GetTokens(SynEdControl syned, int nLine)
        {
            List<Token>[] lines = Update(syned);
            return nLine >= 0 && nLine < lines.Length ? lines[nLine].ToArray() : new Token[0];
        }

        /// <summary>The token at a column of a line (or the one ending there), or null.</summary>
        public Token GetTokenAt(SynEdControl syned, int nLine, int nColumn)
        {
            Token[] tokens = GetTokens(syned, nLine);
            return tokens.FirstOrDefault(t => t.Offset <= nColumn && nColumn < t.Offset + t.Length)
                ?? tokens.LastOrDefault(t => t.Offset + t.Length == nColumn);
        }

        /// <summary>The token after (bForward) or before the given one, across lines; nLine follows.</summary>
        public Token GetNextToken(SynEdControl syned, Token token, ref int nLine, bool bForward)
        {
            List<Token>[] lines = Update(syned);
            int line = token.Line, index = token.Index + (bForward ? 1 : -1);
            while (line >= 0 && line < lines.Length)
            {
                if (index >= 0 && index < lines[line].Count)
                {
                    nLine = line;
                    return lines[line][index];
                }
                line += bForward ? 1 : -1;
                if (line >= 0 && line < lines.Length)
                    index = bForward ? 0 : lines[line].Count - 1;
            }
            return null;
        }

        private List<Token>[] Update(SynEdControl syned)
        {
            string text = syned.Text.Replace("\r\n", "\n").Replace('\r', '\n');
            if (_lines != null && text == _text)
                return _lines;
            string[] lineTexts = text.Split('\n');
            var lines = lineTexts.Select(_ => new List<Token>()).ToArray();
            var lineStarts = new int[lineTexts.Length];
            for (int i = 1; i < lineTexts.Length; i++)
                lineStarts[i] = lineStarts[i - 1] + lineTexts[i - 1].Length + 1;
            foreach (StandInLexer.Lexeme lex in StandInLexer.Tokenize(text))
            {
                int end = lex.Start + lex.Length;
                for (int line = Array.BinarySearch(lineStarts, lex.Start) is int b && b >= 0 ? b : ~b - 1; line < lineTexts.Length && lineStarts[line] < Math.Max(end, lex.Start + 1); line++)
                {
                    int from = Math.Max(lex.Start, lineStarts[line]) - lineStarts[line];
                    int to = Math.Min(end, lineStarts[line] + lineTexts[line].Length) - lineStarts[line];
                    lines[line].Add(new Token(lex.Id, from, Math.Max(0, to - from), line, lines[line].Count));
                }
            }
            _text = text;
            return _lines = lines;
        }
    }
}
