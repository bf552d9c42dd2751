// Stand-in compiler: the access path (a.b[i]^.c, THIS^.x; fb.bIn for the formal parameter bIn of a
// call of fb) that ends with the identifier at a column of a line, as the IDE finds the expression
// under the cursor.
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal static class StandInPaths
    {
        /// <summary>The path text, or null if there is no identifier at the column; with bAssignment an
        /// assignment that starts with the path is returned whole (up to the ';').</summary>
        internal static string PathAt(string line, int column, bool bAssignment, out int start)
        {
            start = -1;
            List<StandInLexer.Lexeme> tokens = StandInLexer.Tokenize(line);
            int index = tokens.FindIndex(t => t.Start <= column && column < t.Start + t.Length);
            if (index < 0)
                index = tokens.FindIndex(t => t.Start + t.Length == column);
            if (index < 0 || !(tokens[index].Id == StandInLexer.Identifier || tokens[index].Id == StandInLexer.Keyword && StandInExpression.IsPathKeyword(tokens[index].Text)))
                return null;
            int first = index;
            while (first > 0)
            {
                string prev = tokens[first - 1].Text;
                if (prev == "^" && first >= 2)
                    first -= 2;
                else if (prev == "." && first >= 2)
                {
                    int k = first - 2;
                    while (k >= 0 && tokens[k].Text == "^") k--;
                    if (k >= 0 && tokens[k].Text == "]")
                    {
                        int depth = 0;
                        for (; k >= 0; k--)
                        {
                            if (tokens[k].Text == "]") depth++;
                            if (tokens[k].Text == "[" && --depth == 0) break;
                        }
                        k--;
                    }
                    if (k < 0 || !(tokens[k].Id == StandInLexer.Identifier || tokens[k].Id == StandInLexer.Keyword && StandInExpression.IsPathKeyword(tokens[k].Text)))
                        break;
                    first = k;
                }
                else
                    break;
            }
            int last = index;
            while (last + 1 < tokens.Count && tokens[last + 1].Text == "^") last++;
            // a formal parameter of a call (fb(bIn := ...), fb(bOut => ...)) is the callee's input or output
            if (first == index && last + 1 < tokens.Count && (tokens[last + 1].Text == ":=" || tokens[last + 1].Text == "=>"))
            {
                int depth = 0;
                for (int k = index - 1; k > 0; k--)
                {
                    if (tokens[k].Text == ")")
                        depth++;
                    else if (tokens[k].Text == "(" && depth-- == 0)
                    {
                        string callee = PathAt(line, tokens[k - 1].Start, false, out int _);
                        if (callee != null)
                        {
                            start = tokens[index].Start;
                            return callee + "." + tokens[index].Text;
                        }
                        break;
                    }
                }
            }
            start = tokens[first].Start;
            int end = tokens[last].Start + tokens[last].Length;
            if (bAssignment && last + 1 < tokens.Count && tokens[last + 1].Text == ":=")
            {
                int semi = tokens.FindIndex(last + 1, t => t.Text == ";");
                end = semi < 0 ? line.Length : tokens[semi].Start;
            }
            return line.Substring(start, end - start).Trim();
        }
    }
}
