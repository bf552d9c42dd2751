// Stand-in compiler: parses the ST declaration of a POU (PROGRAM, FUNCTION_BLOCK, FUNCTION,
// METHOD, INTERFACE header), a data type (TYPE ... STRUCT / enumeration / alias) or a variable
// list (VAR_GLOBAL) into a signature with its variables (those of a CONSTANT block flagged),
// attributes, comments and positions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal static class StandInDeclarationParser
    {
        /// <summary>The line and column of a character index.</summary>
        internal static void LineColumn(string text, int index, out int line, out int column)
        {
            line = 0;
            int lineStart = 0;
            for (int i = 0; i < index && i < text.Length; i++)
                if (text[i] == '\n') { line++; lineStart = i + 1; }
            column = index - lineStart;
        }

        internal static StandInSignature Parse(string text, string objectName, int projectHandle, Guid objectGuid, long positionBase, StandInContext context)
        {
            text = (text ?? string.Empty).Replace("\r\n", "\n");
            List<StandInLexer.Lexeme> all = StandInLexer.Tokenize(text);
            var sig = new StandInSignature { OrgName = objectName, ObjectGuid = objectGuid, ProjectHandle = projectHandle, POUType = Operator.GVL };
            var pendingAttributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string pendingComment = null;
            bool headerSeen = false;
            VarFlag? block = null;
            bool constant = false;
            int i = 0;
            while (i < all.Count)
            {
                StandInLexer.Lexeme t = all[i];
                if (t.Id == StandInLexer.Comment || t.Id == StandInLexer.DocComment)
                {
                    string c = CommentText(t.Text);
                    if (block == null)
                    {
                        sig.Comment = sig.Comment == null ? c : sig.Comment + " " + c;
                        string attribute = t.Id == StandInLexer.DocComment ? "''DOCU__COMMENT" : "''NORMAL__COMMENT";
                        sig.Attributes[attribute] = sig.Attributes.TryGetValue(attribute, out string previous) ? previous + " " + c : c;
                    }
                    else
                        pendingComment = pendingComment == null ? c : pendingComment + " " + c;
                    i++;
                    continue;
                }
                if (t.Id == StandInLexer.Pragma)
                {
                    Match m = Regex.Match(t.Text, @"^\{\s*attribute\s+'([^']*)'\s*(?::=\s*'([^']*)')?\s*\}$", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        if (!headerSeen && block == null)
                            sig.Attributes[m.Groups[1].Value] = m.Groups[2].Success ? m.Groups[2].Value : string.Empty;
                        else
                            pendingAttributes[m.Groups[1].Value] = m.Groups[2].Success ? m.Groups[2].Value : string.Empty;
                    }
                    i++;
                    continue;
                }
                string up = t.Text.ToUpperInvariant();
                if (block == null)
                {
                    switch (up)
                    {
                        case "PROGRAM": case "FUNCTION_BLOCK": case "FUNCTION": case "METHOD": case "INTERFACE": case "ACTION": case "PROPERTY":
                            headerSeen = true;
                            sig.POUType = up == "PROGRAM" ? Operator.Program : up == "FUNCTION_BLOCK" ? Operator.FunctionBlock : up == "FUNCTION" ? Operator.Function
                                : up == "METHOD" ? Operator.Method : up == "ACTION" ? Operator.Action : up == "PROPERTY" ? Operator.Property : Operator.FunctionBlock;
                            if (up == "INTERFACE") sig.Flags.Add(SignatureFlag.Interface);
                            if (up == "FUNCTION_BLOCK") sig.Flags.Add(SignatureFlag.FunctionBlock);
                            if (up == "PROGRAM") sig.Flags.Add(SignatureFlag.Program);
                            if (up == "FUNCTION") sig.Flags.Add(SignatureFlag.Function);
                            i++;
                            while (i < all.Count && all[i].Id == StandInLexer.Keyword && !IsBlockStart(all[i])) i++; // modifiers
                            if (i < all.Count && all[i].Id == StandInLexer.Identifier)
                                sig.OrgName = all[i++].Text;
                            if (i < all.Count && all[i].Text == ":")
                            {
                                int start = ++i;
                                while (i < all.Count && all[i].Id != StandInLexer.Comment && !IsBlockStart(all[i]) && all[i].Text.ToUpperInvariant() != "EXTENDS" && all[i].Text != ";") i++;
                                sig.ReturnType = JoinTypeText(text, all, start, i);
                                var ret = new StandInVariable { OrgName = sig.OrgName, Owner = sig, CompiledType = StandInType.Create(sig.ReturnType, context) };
                                ret.Flags.Add(VarFlag.VARFLAG_RETVAL);
                                ret.SourcePosition = Position(text, projectHandle, objectGuid, positionBase, all[start].Start, sig.ReturnType.Length);
                                sig.Variables.Add(ret);
                            }
                            if (i < all.Count && all[i].Text.Equals("EXTENDS", StringComparison.OrdinalIgnoreCase) && i + 1 < all.Count)
                            {
                                sig.BaseName = all[i + 1].Text;
                                i += 2;
                            }
                            continue;
                        case "TYPE":
                            headerSeen = true;
                            i = ParseType(text, all, i + 1, sig, context, projectHandle, objectGuid, positionBase);
                            continue;
                        case "VAR": case "VAR_INPUT": case "VAR_OUTPUT": case "VAR_IN_OUT": case "VAR_GLOBAL": case "VAR_TEMP": case "VAR_STAT": case "VAR_EXTERNAL": case "VAR_INST":
                            block = up == "VAR_INPUT" ? VarFlag.VARFLAG_INPUT : up == "VAR_OUTPUT" ? VarFlag.VARFLAG_RETVAL : up == "VAR_IN_OUT" ? VarFlag.VARFLAG_VARINOUT
                                : up == "VAR_GLOBAL" ? VarFlag.VARFLAG_GLOBAL : up == "VAR_TEMP" ? VarFlag.VARFLAG_TEMP : up == "VAR_STAT" ? VarFlag.VARFLAG_STAT : VarFlag.VARFLAG_LOCAL;
                            i++;
                            for (constant = false; i < all.Count && all[i].Id == StandInLexer.Keyword && all[i].Text.ToUpperInvariant() != "END_VAR"; i++) // CONSTANT, RETAIN...
                                constant |= all[i].Text.ToUpperInvariant() == "CONSTANT";
                            continue;
                    }
                    i++;
                    continue;
                }
                if (up == "END_VAR")
                {
                    block = null;
                    i++;
                    continue;
                }
                int declared = sig.Variables.Count;
                i = ParseDeclaration(text, all, i, sig, block.Value, pendingAttributes, ref pendingComment, context, projectHandle, objectGuid, positionBase);
                if (constant)
                    sig.Variables.Skip(declared).ToList().ForEach(v => v.Flags.Add(VarFlag.ConstVar));
            }
            return sig;
        }

        private static bool IsBlockStart(StandInLexer.Lexeme t) => t.Id == StandInLexer.Keyword && t.Text.ToUpperInvariant().StartsWith("VAR");

        internal static string CommentText(string st)
        {
            if (st.StartsWith("(*")) st = st.Substring(2, Math.Max(0, st.Length - (st.EndsWith("*)") ? 4 : 2)));
            else if (st.StartsWith("///")) st = st.Substring(3);
            else if (st.StartsWith("//")) st = st.Substring(2);
            return st.Trim();
        }

        private static string JoinTypeText(string text, List<StandInLexer.Lexeme> all, int from, int to)
        {
            if (from >= to) return string.Empty;
            return Regex.Replace(text.Substring(all[from].Start, all[to - 1].Start + all[to - 1].Length - all[from].Start), @"\s+", " ").Trim();
        }

        private static ISourcePosition Position(string text, int projectHandle, Guid objectGuid, long positionBase, int index, int length)
        {
            LineColumn(text, index, out int line, out int column);
            return new SourcePosition(projectHandle, objectGuid, positionBase + line, (short)column, (short)length);
        }

        /// <summary>name {, name} [AT %addr] : type [:= init] ; [// comment]</summary>
        private static int ParseDeclaration(string text, List<StandInLexer.Lexeme> all, int i, StandInSignature sig, VarFlag block,
            Dictionary<string, string> attributes, ref string pendingComment, StandInContext context, int projectHandle, Guid objectGuid, long positionBase)
        {
            var names = new List<StandInLexer.Lexeme>();
            while (i < all.Count && all[i].Id == StandInLexer.Identifier)
            {
                names.Add(all[i++]);
                if (i < all.Count && all[i].Text == ",") i++; else break;
            }
            if (names.Count == 0)
                return i + 1;
            string address = null;
            if (i < all.Count && all[i].Text.Equals("AT", StringComparison.OrdinalIgnoreCase) && i + 1 < all.Count)
            {
                address = all[i + 1].Text;
                i += 2;
            }
            if (i >= all.Count || all[i].Text != ":")
                return i;
            int typeStart = ++i, depth = 0;
            while (i < all.Count && (depth > 0 || all[i].Text != ":=" && all[i].Text != ";") && all[i].Text.ToUpperInvariant() != "END_VAR")
            {
                if (all[i].Text == "[" || all[i].Text == "(") depth++;
                if (all[i].Text == "]" || all[i].Text == ")") depth--;
                i++;
            }
            string type = JoinTypeText(text, all.Where((t, k) => k >= typeStart && k < i && t.Id != StandInLexer.Comment).ToList(), 0, all.Skip(typeStart).Take(i - typeStart).Count(t => t.Id != StandInLexer.Comment));
            string init = null;
            if (i < all.Count && all[i].Text == ":=")
            {
                int initStart = ++i;
                depth = 0;
                while (i < all.Count && (depth > 0 || all[i].Text != ";") && all[i].Text.ToUpperInvariant() != "END_VAR")
                {
                    if (all[i].Text == "[" || all[i].Text == "(") depth++;
                    if (all[i].Text == "]" || all[i].Text == ")") depth--;
                    i++;
                }
                init = JoinTypeText(text, all, initStart, i);
            }
            int endIndex = i < all.Count ? all[i].Start : text.Length;
            if (i < all.Count && all[i].Text == ";") i++;
            string comment = pendingComment;
            pendingComment = null;
            LineColumn(text, endIndex, out int endLine, out _);
            if (i < all.Count && (all[i].Id == StandInLexer.Comment || all[i].Id == StandInLexer.DocComment))
            {
                LineColumn(text, all[i].Start, out int commentLine, out _);
                if (commentLine == endLine)
                {
                    string c = CommentText(all[i].Text);
                    comment = comment == null ? c : comment + " " + c;
                    i++;
                }
            }
            foreach (StandInLexer.Lexeme name in names)
            {
                var v = new StandInVariable
                {
                    OrgName = name.Text,
                    Owner = sig,
                    CompiledType = StandInType.Create(type, context),
                    Initial = init == null ? null : StandInExpression.Parse(init),
                    Comment = comment,
                    Address = address,
                    SourcePosition = Position(text, projectHandle, objectGuid, positionBase, name.Start, name.Length)
                };
                v.Flags.Add(block);
                foreach (KeyValuePair<string, string> a in attributes)
                    v.Attributes[a.Key] = a.Value;
                sig.Variables.Add(v);
            }
            attributes.Clear();
            return i;
        }

        /// <summary>TYPE name : STRUCT ... END_STRUCT | (A, B := 2) [base] | alias ; END_TYPE</summary>
        private static int ParseType(string text, List<StandInLexer.Lexeme> all, int i, StandInSignature sig, StandInContext context, int projectHandle, Guid objectGuid, long positionBase)
        {
            sig.POUType = Operator.DUT;
            if (i < all.Count && all[i].Id == StandInLexer.Identifier)
                sig.OrgName = all[i++].Text;
            if (i < all.Count && all[i].Text == ":") i++;
            if (i < all.Count && all[i].Text.Equals("STRUCT", StringComparison.OrdinalIgnoreCase))
            {
                i++;
                string pendingComment = null;
                var attributes = new Dictionary<string, string>();
                while (i < all.Count && !all[i].Text.Equals("END_STRUCT", StringComparison.OrdinalIgnoreCase))
                {
                    if (all[i].Id == StandInLexer.Comment || all[i].Id == StandInLexer.Pragma) { i++; continue; }
                    i = ParseDeclaration(text, all, i, sig, VarFlag.VARFLAG_LOCAL, attributes, ref pendingComment, context, projectHandle, objectGuid, positionBase);
                }
                return i + 1;
            }
            if (i < all.Count && all[i].Text == "(")
            {
                sig.Flags.Add(SignatureFlag.IsEnum);
                i++;
                while (i < all.Count && all[i].Text != ")")
                {
                    if (all[i].Id == StandInLexer.Identifier)
                    {
                        var v = new StandInVariable { OrgName = all[i].Text, Owner = sig, CompiledType = new StandInType(sig.OrgName, context),
                            SourcePosition = Position(text, projectHandle, objectGuid, positionBase, all[i].Start, all[i].Length) };
                        v.Flags.Add(VarFlag.VARFLAG_CONSTANT);
                        sig.Variables.Add(v);
                        if (i + 2 < all.Count && all[i + 1].Text == ":=")
                        {
                            v.Initial = StandInExpression.Parse(all[i + 2].Text);
                            i += 2;
                        }
                    }
                    i++;
                }
                return i + 1;
            }
            int start = i;
            while (i < all.Count && all[i].Text != ";" && !all[i].Text.Equals("END_TYPE", StringComparison.OrdinalIgnoreCase)) i++;
            sig.AliasOf = JoinTypeText(text, all, start, i);
            sig.Flags.Add(SignatureFlag.IsAlias);
            var alias = new StandInVariable { OrgName = sig.OrgName, Owner = sig, CompiledType = new StandInType(sig.AliasOf, context) };
            sig.Variables.Add(alias);
            return i + 1;
        }
    }
}
