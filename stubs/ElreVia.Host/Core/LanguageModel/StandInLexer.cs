// Stand-in compiler: a small IEC 61131-3 structured-text tokenizer, shared by the stand-in text
// editor's token marker and the stand-in language model. Token ids are the editor's (10..26).
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal static class StandInLexer
    {
        public const int Bool = 10, Date = 11, DateAndTime = 12, Duration = 13, TOD = 14, WString = 15, String = 16,
            Int = 17, Real = 18, Comment = 19, Pragma = 20, Address = 21, Identifier = 22, Operator = 23, Keyword = 24,
            DocComment = 25, RegionPragma = 26, Error = 100;

        public struct Lexeme
        {
            public int Id;
            public int Start;
            public int Length;
            public string Text;
            public override string ToString() => Id + ":" + Text;
        }

        private static readonly HashSet<string> s_elementary = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "BOOL","BYTE","WORD","DWORD","LWORD","SINT","INT","DINT","LINT","USINT","UINT","UDINT","ULINT","REAL","LREAL",
            "STRING","WSTRING","TIME","LTIME","DATE","LDATE","DT","LDT","TOD","LTOD","DATE_AND_TIME","TIME_OF_DAY","BIT","ANY"
        };

        private static readonly HashSet<string> s_keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "PROGRAM","END_PROGRAM","FUNCTION_BLOCK","END_FUNCTION_BLOCK","FUNCTION","END_FUNCTION","METHOD","END_METHOD",
            "ACTION","END_ACTION","PROPERTY","END_PROPERTY","INTERFACE","END_INTERFACE","EXTENDS","IMPLEMENTS",
            "VAR","VAR_INPUT","VAR_OUTPUT","VAR_IN_OUT","VAR_GLOBAL","VAR_TEMP","VAR_STAT","VAR_EXTERNAL","VAR_INST","END_VAR",
            "CONSTANT","RETAIN","PERSISTENT","AT","IF","THEN","ELSIF","ELSE","END_IF","CASE","OF","END_CASE","FOR","TO","BY","DO",
            "END_FOR","WHILE","END_WHILE","REPEAT","UNTIL","END_REPEAT","RETURN","EXIT","CONTINUE","JMP","AND","OR","XOR","NOT",
            "MOD","AND_THEN","OR_ELSE","ARRAY","STRUCT","END_STRUCT","TYPE","END_TYPE","POINTER","REFERENCE","THIS","SUPER",
            "__SYSTEM","ABSTRACT","FINAL","PUBLIC","PRIVATE","PROTECTED","INTERNAL","UNION","END_UNION"
        };

        public static bool IsElementaryType(string st) => s_elementary.Contains(st);

        public static bool IsKeyword(string st)
        {
            if (s_keywords.Contains(st) || s_elementary.Contains(st))
                return true;
            string up = st.ToUpperInvariant();
            int i = up.IndexOf("_TO_", StringComparison.Ordinal);
            if (up.StartsWith("TO_"))
                return s_elementary.Contains(up.Substring(3));
            return i > 0 && s_elementary.Contains(up.Substring(0, i)) && s_elementary.Contains(up.Substring(i + 4));
        }

        private static readonly string[] s_operators2 = { ":=", "=>", "<=", ">=", "<>", "..", "**", "R=", "S=" };

        public static List<Lexeme> Tokenize(string text)
        {
            var result = new List<Lexeme>();
            int i = 0, n = text.Length;
            while (i < n)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int start = i, id;
                if (c == '(' && i + 1 < n && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*)", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? n : end + 2;
                    id = Comment;
                }
                else if (c == '/' && i + 1 < n && text[i + 1] == '/')
                {
                    id = i + 2 < n && text[i + 2] == '/' ? DocComment : Comment;
                    while (i < n && text[i] != '\n' && text[i] != '\r') i++;
                }
                else if (c == '{')
                {
                    int end = text.IndexOf('}', i);
                    i = end < 0 ? n : end + 1;
                    string inner = text.Substring(start + 1, i - start - 1).TrimStart();
                    id = inner.StartsWith("region", StringComparison.OrdinalIgnoreCase) || inner.StartsWith("endregion", StringComparison.OrdinalIgnoreCase) ? RegionPragma : Pragma;
                }
                else if (c == '\'' || c == '"')
                {
                    i++;
                    while (i < n && text[i] != c && text[i] != '\n') { if (text[i] == '$') i++; i++; }
                    if (i < n && text[i] == c) i++;
                    id = c == '\'' ? String : WString;
                }
                else if (c == '%')
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(text[i]) || text[i] == '.' || text[i] == '*')) i++;
                    id = Address;
                }
                else if (char.IsDigit(c))
                {
                    id = Int;
                    while (i < n && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '#')) i++;
                    if (i + 1 < n && text[i] == '.' && char.IsDigit(text[i + 1]))
                    {
                        id = Real;
                        i++;
                        while (i < n && (char.IsDigit(text[i]) || text[i] == '_')) i++;
                        if (i < n && (text[i] == 'E' || text[i] == 'e'))
                        {
                            i++;
                            if (i < n && (text[i] == '+' || text[i] == '-')) i++;
                            while (i < n && char.IsDigit(text[i])) i++;
                        }
                    }
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < n && (char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
                    string word = text.Substring(start, i - start);
                    if (i < n && text[i] == '#')
                    {
                        // typed literal: T#5s, TOD#12:00, DT#..., INT#5, E_COLOR#RED
                        i++;
                        while (i < n && (char.IsLetterOrDigit(text[i]) || "_.:-+#".IndexOf(text[i]) >= 0)) i++;
                        switch (word.ToUpperInvariant())
                        {
                            case "T": case "TIME": case "LT": case "LTIME": id = Duration; break;
                            case "D": case "DATE": case "LDATE": id = Date; break;
                            case "DT": case "DATE_AND_TIME": case "LDT": id = DateAndTime; break;
                            case "TOD": case "TIME_OF_DAY": case "LTOD": id = TOD; break;
                            case "REAL": case "LREAL": id = Real; break;
                            case "BOOL": id = Bool; break;
                            default: id = IsElementaryType(word) ? Int : Identifier; break;
                        }
                    }
                    else if (word.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || word.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                        id = Bool;
                    else
                        id = IsKeyword(word) ? Keyword : Identifier;
                }
                else
                {
                    id = Operator;
                    string two = i + 1 < n ? text.Substring(i, 2) : null;
                    i += two != null && s_operators2.Contains(two) && !(two[1] == '=' && char.IsLetter(two[0]) && start > 0 && char.IsLetterOrDigit(text[start - 1])) ? 2 : 1;
                }
                result.Add(new Lexeme { Id = id, Start = start, Length = i - start, Text = text.Substring(start, i - start) });
            }
            return result;
        }
    }
}
