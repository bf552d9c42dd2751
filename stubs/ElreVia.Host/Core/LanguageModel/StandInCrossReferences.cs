// Stand-in compiler: the cross references of a context: every place in the declaration and
// implementation texts of its objects where a token matches, with what the name resolves to,
// the kind of access (declaration, read, write, call), type, address, location and comment.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal static class StandInCrossReferences
    {
        internal static IEnumerable<ICrossReferenceNode> Find(StandInContext ctx, Func<StandInLexer.Lexeme, bool> match)
        {
            var om = (IObjectManager)ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, true);
            foreach (StandInSource source in ctx.Sources)
            {
                foreach (bool impl in new[] { false, true })
                {
                    string text = ((impl ? source.Implementation : source.Declaration) ?? string.Empty).Replace("\r\n", "\n");
                    List<StandInLexer.Lexeme> tokens = StandInLexer.Tokenize(text);
                    for (int i = 0; i < tokens.Count; i++)
                    {
                        if (!match(tokens[i]))
                            continue;
                        StandInDeclarationParser.LineColumn(text, tokens[i].Start, out int line, out int column);
                        long positionId = line + (impl ? LanguageModelManager.ImplementationPositionBase : 0);
                        string lineText = text.Split('\n')[line];
                        StandInVariable variable = null;
                        AccessFlag access;
                        if (tokens[i].Id == StandInLexer.Address)
                        {
                            variable = source.Signature?.Variables.FirstOrDefault(v => string.Equals(v.Address, tokens[i].Text, StringComparison.OrdinalIgnoreCase));
                            access = !impl ? AccessFlag.Declaration : Next(tokens, i) == ":=" ? AccessFlag.WriteAccess : AccessFlag.ReadAccess;
                        }
                        else if (!impl && source.Signature != null && source.Signature.Variables.FirstOrDefault(v => v.SourcePosition != null
                                && v.SourcePosition.PositionId == positionId && v.SourcePosition.PositionOffset == column) is StandInVariable declared)
                        {
                            variable = declared;
                            access = AccessFlag.Declaration;
                        }
                        else
                        {
                            string path = StandInPaths.PathAt(lineText, column, false, out int _);
                            StandInExpression expr = path == null ? null : StandInExpression.Parse(path);
                            variable = expr == null ? null : ctx.Resolve(expr, source.Signature)?.Variable as StandInVariable;
                            if (variable == null && (Next(tokens, i) == ":=" || Next(tokens, i) == "=>"))
                                variable = CallParameter(ctx, source, tokens, i, lineText, text);
                            int last = i;
                            while (last + 1 < tokens.Count && tokens[last + 1].Text == "^") last++;
                            string next = Next(tokens, last);
                            access = next == ":=" || next == "=>" ? AccessFlag.WriteAccess : next == "(" ? AccessFlag.Call : AccessFlag.ReadAccess;
                            if (!impl && access != AccessFlag.Call)
                                access = AccessFlag.ReadAccess;
                        }
                        var position = new SourcePosition(source.ProjectHandle, source.ObjectGuid, positionId, (short)column, (short)tokens[i].Length);
                        yield return new StandInCrossReferenceNode
                        {
                            MetaObject = om?.GetMetaObjectStub(source.ProjectHandle, source.ObjectGuid),
                            ProjectHandle = source.ProjectHandle,
                            ObjectGuid = source.ObjectGuid,
                            Signature = source.Signature,
                            Variable = variable,
                            NameText = variable != null ? variable.Owner.OrgName + "." + variable.OrgName : tokens[i].Text,
                            AccessText = access == AccessFlag.Declaration ? "Declaration" : access == AccessFlag.WriteAccess ? "Write" : access == AccessFlag.Call ? "Call" : "Read",
                            TypeText = variable?.Type?.ToString() ?? string.Empty,
                            AddressText = variable?.Address ?? (tokens[i].Id == StandInLexer.Address ? tokens[i].Text : string.Empty),
                            Location = "Line " + (line + 1) + (impl ? " (Impl)" : " (Decl)"),
                            CommentText = variable?.Comment,
                            AccessInfo = new StandInAccessInfo { Position = position, Access = access },
                            Position = PositionHelper.CombinePosition(positionId, 0),
                            PositionOffset = (short)column,
                            Length = (short)tokens[i].Length
                        };
                    }
                }
            }
        }

        /// <summary>The input or output that a named argument (name := ... or name => ...) of a call sets.</summary>
        private static StandInVariable CallParameter(StandInContext ctx, StandInSource source, List<StandInLexer.Lexeme> tokens, int i, string lineText, string text)
        {
            int depth = 0;
            for (int k = i - 1; k >= 0; k--)
            {
                if (tokens[k].Text == ")") depth++;
                else if (tokens[k].Text == "(" && depth-- == 0)
                {
                    if (k == 0) return null;
                    StandInDeclarationParser.LineColumn(text, tokens[k - 1].Start, out int line, out int column);
                    string path = StandInPaths.PathAt(text.Split('\n')[line], column, false, out int _);
                    StandInIdentifierInfo callee = path == null ? null : ctx.Resolve(StandInExpression.Parse(path), source.Signature);
                    StandInSignature sig = callee == null ? null : callee.Variable == null ? callee.Signature as StandInSignature : ctx.SignatureOfType(callee.CompiledType);
                    return sig == null ? null : ctx.FindVariable(sig, tokens[i].Text);
                }
            }
            return null;
        }

        private static string Next(List<StandInLexer.Lexeme> tokens, int i)
        {
            for (int k = i + 1; k < tokens.Count; k++)
                if (tokens[k].Id != StandInLexer.Comment && tokens[k].Id != StandInLexer.Pragma)
                    return tokens[k].Text;
            return null;
        }

        private class StandInAccessInfo : IAccessInfo
        {
            public ISourcePosition Position { get; set; }
            public AccessFlag Access { get; set; }
        }

        private class StandInCrossReferenceNode : ICrossReferenceNode
        {
            public IMetaObjectStub MetaObject { get; set; }
            public int ProjectHandle { get; set; }
            public Guid ObjectGuid { get; set; }
            public ISignature Signature { get; set; }
            public IVariable Variable { get; set; }
            public string NameText { get; set; }
            public string AccessText { get; set; }
            public string TypeText { get; set; }
            public string AddressText { get; set; }
            public string Location { get; set; }
            public string CommentText { get; set; }
            public IAccessInfo AccessInfo { get; set; }
            public long Position { get; set; }
            public short PositionOffset { get; set; }
            public short Length { get; set; }
        }
    }
}
