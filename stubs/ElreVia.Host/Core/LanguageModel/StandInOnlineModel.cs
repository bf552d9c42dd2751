// Stand-in compiler: what the online layer asks of it. Variables get absolute addresses in data
// area 1, laid out by the declarations (size by type: BOOL/BYTE 1, INT/WORD 2, DINT/REAL/TIME 4,
// LINT/LREAL 8, STRING(n) n+1, WSTRING(n) 2(n+1); in the layout arrays and structures hold their
// elements); what the layout has no place for is handed out after it in the order it is first
// watched. The code and data ids of an application are name-based GUIDs of its sources, so they
// change when the code changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal static class StandInOnlineModel
    {
        private static readonly Dictionary<string, StandInVarRef> s_varRefs = new Dictionary<string, StandInVarRef>();
        private static readonly Dictionary<Guid, int> s_nextOffset = new Dictionary<Guid, int>();

        /// <summary>Bytes of code per statement line: statement n of a POU lies at offset 4n.</summary>
        internal const int StatementSize = 4;

        /// <summary>
        /// The compiled POUs of the application's sources in code area 0, one after the other on
        /// 16-byte bounds, each holding its ST text (the stand-in generates no machine code); every
        /// non-empty implementation line is one statement with a breakpoint position. They are made
        /// once for a context (a changed source makes a new one), so each look-up hands out the same.
        /// </summary>
        internal static List<CompiledPOU> Compile(StandInContext context)
        {
            var result = new List<CompiledPOU>();
            if (context == null)
                return result;
            if (context.CompiledPOUs != null)
                return context.CompiledPOUs;
            int nOffset = 0;
            foreach (StandInSource source in context.Sources.Where(s => s.ApplicationGuid == context.ApplicationGuid && context.ApplicationGuid != Guid.Empty))
            {
                byte[] code = Encoding.UTF8.GetBytes((source.Declaration ?? string.Empty) + "\n" + (source.Implementation ?? string.Empty));
                var pou = new CompiledPOU(source, code, nOffset);
                nOffset += (Math.Max(code.Length, pou.Breakpoints.Count * StatementSize) + 15) & ~15;
                result.Add(pou);
            }
            lock (context)
                return context.CompiledPOUs ?? (context.CompiledPOUs = result);
        }

        internal static IBreakpoint GetBreakpointByCodePosition(StandInContext context, ushort area, uint offset, out ICompiledPOU compiledPOU)
        {
            foreach (CompiledPOU pou in Compile(context))
            {
                StandInBreakpoint bp = pou.Breakpoints.FirstOrDefault(b => area == 0 && pou.Offset + b.Offset == offset);
                if (bp != null)
                {
                    compiledPOU = pou;
                    return bp;
                }
            }
            compiledPOU = null;
            return null;
        }

        internal class CompiledPOU : ICompiledPOU10, ICompiledCode, IDataLocation, IBreakpointList
        {
            public CompiledPOU(StandInSource source, byte[] code, int nOffset)
            {
                Source = source;
                Code = code;
                Offset = nOffset;
                string[] lines = (source.Implementation ?? string.Empty).Split('\n');
                for (int n = 0; n < lines.Length; n++)
                {
                    string line = lines[n].TrimEnd('\r');
                    if (line.Trim().Length > 0)
                        Breakpoints.Add(new StandInBreakpoint(source, n, line.Length, Breakpoints.Count * StatementSize));
                }
            }

            internal StandInSource Source { get; }
            internal byte[] Code { get; }
            internal List<StandInBreakpoint> Breakpoints { get; } = new List<StandInBreakpoint>();

            public int SignatureId => Source.Signature?.Id ?? -1;
            public string Name => Source.Name;
            public Guid ObjectGuid => Source.ObjectGuid;
            public ICompiledCode CompiledCode => this;
            public IBreakpointList BreakpointList => this;
            public IDataLocation Location => this;
            public ushort Area => 0;
            public int Offset { get; }
            IBreakpoint[] IBreakpointList.Breakpoints => Breakpoints.Cast<IBreakpoint>().ToArray();

            /// <summary>The breakpoint of the statement line that holds the position.</summary>
            public IBreakpoint FindBySourcePosition(ISourcePosition sourcePosition)
            {
                if (sourcePosition == null || sourcePosition.ObjectGuid != Source.ObjectGuid)
                    return null;
                return Breakpoints.FirstOrDefault(b => b.Position.PositionId == sourcePosition.PositionId);
            }
        }

        internal class StandInBreakpoint : IBreakpoint4
        {
            public StandInBreakpoint(StandInSource source, int nLine, int nLength, int nOffset)
            {
                Position = new StandInSourcePosition(source.ProjectHandle, source.ObjectGuid,
                    LanguageModelManager.ImplementationPositionBase + nLine, 0, (short)nLength);
                Offset = nOffset;
            }

            public int Offset { get; }
            public int[] AssemblySuccessors => new int[0];
            public ISourcePosition Position { get; }
            public int TryCatchId => 0;
        }

        internal class StandInSourcePosition : ISourcePosition
        {
            public StandInSourcePosition(int nProjectHandle, Guid objectGuid, long nPositionId, short nOffset, short nLength)
            {
                ProjectHandle = nProjectHandle;
                ObjectGuid = objectGuid;
                PositionId = nPositionId;
                PositionOffset = nOffset;
                Length = nLength;
            }

            public int ProjectHandle { get; }
            public Guid ObjectGuid { get; }
            public long PositionId { get; }
            public long Position => PositionId;
            public short PositionOffset { get; }
            public short Length { get; }
            public long PositionCombination => PELTELOR.ElreVia.Utilities.PositionHelper.CombinePosition(PositionId, PositionOffset);
        }

        /// <summary>Code and data ids of the application's current sources (Guid.Empty twice without sources).</summary>
        internal static void GetDownloadIds(StandInContext context, out Guid codeId, out Guid dataId)
        {
            if (context == null)
            {
                codeId = dataId = Guid.Empty;
                return;
            }
            string stSources = string.Join("\n", context.Sources.Select(s => s.Key).OrderBy(k => k, StringComparer.Ordinal));
            codeId = NameGuid("code\n" + stSources);
            dataId = NameGuid("data\n" + string.Join("\n", context.Sources.Select(s => s.ObjectGuid + "|" + s.Declaration).OrderBy(k => k, StringComparer.Ordinal)));
        }

        private static Guid NameGuid(string stText)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(stText)));
        }

        /// <summary>The reference of a variable of the application ("PLC_PRG.x" or a global "x"), or null
        /// when the expression names no variable.</summary>
        internal static IVarRef GetVarReference(LanguageModelManager manager, Guid guidApplication, string stExpression)
        {
            if (string.IsNullOrWhiteSpace(stExpression))
                return null;
            IExpression expression = manager.ParseAndTypifyExpression(guidApplication, stExpression.Trim(), -1, out IEnumerable<IMessage> messages);
            if ((expression?.Type == null || messages.Any()) && StandInGeneratedDeclarations.Typify(guidApplication, stExpression.Trim()) is IExpression generated && generated.Type != null)
            {
                expression = generated;
                messages = new IMessage[0];
            }
            IType type = expression?.Type;
            if (expression == null || messages.Any() || type == null)
                return null;
            var context = manager.GetCompileContext(guidApplication) as StandInContext;
            GetDownloadIds(context, out _, out Guid dataId);
            string stKey = guidApplication + "|" + dataId + "|" + stExpression.Trim().ToUpperInvariant();
            lock (s_varRefs)
            {
                if (!s_varRefs.TryGetValue(stKey, out StandInVarRef varRef))
                {
                    int nSize = SizeOf(type);
                    int nOffset = context == null ? -1 : OffsetOf(context, expression as StandInExpression);
                    if (nOffset < 0)
                    {
                        s_nextOffset.TryGetValue(guidApplication, out nOffset);
                        nOffset = Math.Max(nOffset, context == null ? 0 : InstanceOffset(context, Guid.Empty));
                        s_nextOffset[guidApplication] = nOffset + Aligned(nSize);
                    }
                    varRef = new StandInVarRef(guidApplication, expression, new StandInAddress(1, nOffset, nSize));
                    s_varRefs[stKey] = varRef;
                }
                return varRef;
            }
        }

        /// <summary>
        /// The offset of a variable (or of a part of it) in the application's data, laid out by the
        /// declarations: the programs and variable lists one after the other (by object id), each
        /// holding its variables in declaration order; -1 where the layout has no place for it.
        /// </summary>
        private static int OffsetOf(StandInContext context, StandInExpression expr)
        {
            StandInIdentifierInfo info = expr?.Info;
            switch (expr)
            {
                case StandInVariableExpression _ when info?.Signature is StandInSignature root && info.Variable == null:
                    return InstanceOffset(context, root.ObjectGuid);
                case StandInVariableExpression _ when info?.Signature is StandInSignature list && (info.Flags & IdentifierInfoFlag.GlobalVariable) != 0:
                    return Plus(InstanceOffset(context, list.ObjectGuid), MemberOffset(context, info.Variable as StandInVariable));
                case StandInCompoAccessExpression c:
                    return Plus(OffsetOf(context, c.LeftExpression), MemberOffset(context, c.RightExpression.Info?.Variable as StandInVariable));
                case StandInIndexAccessExpression ix:
                    StandInType arrayType = ix.VarExpression.Info?.CompiledType;
                    int[][] bounds = Bounds(arrayType);
                    if (bounds == null || bounds.Length != ix.AccessExpressions.Length)
                        return -1;
                    long nIndex = 0;
                    for (int i = 0; i < bounds.Length; i++)
                    {
                        if (!(ix.AccessExpressions[i] is StandInLiteralExpression literal) || !literal.GetInt(out long l) || l < bounds[i][0] || l > bounds[i][1])
                            return -1;
                        nIndex = nIndex * (bounds[i][1] - bounds[i][0] + 1) + l - bounds[i][0];
                    }
                    return Plus(OffsetOf(context, ix.VarExpression), (int)nIndex * SizeOf(context, arrayType.ElementType, new HashSet<StandInSignature>()));
            }
            return -1;
        }

        /// <summary>The offset of the program or variable list with that object id; for Guid.Empty the end of them all.</summary>
        private static int InstanceOffset(StandInContext context, Guid objectGuid)
        {
            int nOffset = 0;
            foreach (StandInSignature sig in context.Signatures.Where(s => s.POUType == Operator.Program || s.POUType == Operator.GVL).OrderBy(s => s.ObjectGuid))
            {
                if (sig.ObjectGuid == objectGuid)
                    return nOffset;
                nOffset += SizeOf(context, DataOf(context, sig), new HashSet<StandInSignature> { sig });
            }
            return objectGuid == Guid.Empty ? nOffset : -1;
        }

        /// <summary>The offset of a variable in its POU, structure or list.</summary>
        private static int MemberOffset(StandInContext context, StandInVariable variable)
        {
            List<StandInVariable> data = variable?.Owner == null ? null : DataOf(context, variable.Owner);
            int nIndex = data?.IndexOf(variable) ?? -1;
            return nIndex < 0 ? -1 : SizeOf(context, data.Take(nIndex), new HashSet<StandInSignature> { variable.Owner });
        }

        /// <summary>The variables of a signature in layout order: those of its bases first.</summary>
        private static List<StandInVariable> DataOf(StandInContext context, StandInSignature sig)
        {
            var result = new List<StandInVariable>();
            var seen = new HashSet<StandInSignature>();
            for (; sig != null && seen.Add(sig); sig = context.GetSignatureById(sig.PrecompileBaseSignatureId) as StandInSignature)
                result.InsertRange(0, sig.Variables);
            return result;
        }

        private static int SizeOf(StandInContext context, IEnumerable<StandInVariable> variables, HashSet<StandInSignature> outer)
            => variables.Sum(v => Aligned(SizeOf(context, v.CompiledType, outer)));

        /// <summary>The size of a type in the layout: arrays and structures (function block instances) hold their elements.</summary>
        private static int SizeOf(StandInContext context, StandInType type, HashSet<StandInSignature> outer)
        {
            if (type?.Class == TypeClass.Array && Bounds(type) is int[][] bounds)
                return bounds.Aggregate(1, (n, b) => n * (b[1] - b[0] + 1)) * SizeOf(context, type.ElementType, outer);
            if (type?.Class == TypeClass.Userdef && context.SignatureOfType(type) is StandInSignature sig && !sig.GetFlag(SignatureFlag.IsEnum) && outer.Add(sig))
            {
                int nSize = SizeOf(context, DataOf(context, sig), outer);
                outer.Remove(sig);
                return nSize;
            }
            return type == null ? 4 : SizeOf(type);
        }

        /// <summary>The bounds of each dimension of an array with literal bounds; null otherwise.</summary>
        private static int[][] Bounds(StandInType type)
        {
            Match m = Regex.Match(type?.Text ?? string.Empty, @"^ARRAY\s*\[([^\]]*)\]", RegexOptions.IgnoreCase);
            if (!m.Success)
                return null;
            var result = new List<int[]>();
            foreach (string stRange in m.Groups[1].Value.Split(','))
            {
                Match r = Regex.Match(stRange, @"^\s*(-?\d+)\s*\.\.\s*(-?\d+)\s*$");
                if (!r.Success || int.Parse(r.Groups[2].Value) < int.Parse(r.Groups[1].Value))
                    return null;
                result.Add(new[] { int.Parse(r.Groups[1].Value), int.Parse(r.Groups[2].Value) });
            }
            return result.ToArray();
        }

        private static int Aligned(int nSize) => (nSize + 3) & ~3;

        private static int Plus(int nOffset, int nMember) => nOffset < 0 || nMember < 0 ? -1 : nOffset + nMember;

        private static int SizeOf(IType type)
        {
            Match m = Regex.Match(type.ToString() ?? string.Empty, @"\(\s*(\d+)\s*\)");
            int n = m.Success ? int.Parse(m.Groups[1].Value) : 80;
            switch (type.Class)
            {
                case TypeClass.Bool: case TypeClass.Bit: case TypeClass.Byte: case TypeClass.SInt: case TypeClass.USInt: return 1;
                case TypeClass.Int: case TypeClass.UInt: case TypeClass.Word: return 2;
                case TypeClass.LInt: case TypeClass.ULInt: case TypeClass.LWord: case TypeClass.LReal: case TypeClass.LTime: return 8;
                case TypeClass.String: return n + 1;
                case TypeClass.WString: return 2 * (n + 1);
                default: return 4;
            }
        }

        private static readonly string[][] s_binaryLevels =
        {
            new[] { "OR", "XOR", "OR_ELSE" }, new[] { "AND", "&", "AND_THEN" },
            new[] { "=", "<>", "<=", ">=", "<", ">" }, new[] { "+", "-" }, new[] { "*", "/", "MOD" }
        };

        /// <summary>
        /// Binary expressions (the stand-in parser has none): splits at the operator of lowest
        /// precedence outside parentheses and typifies both sides; comparisons and BOOL logic give
        /// BOOL, arithmetic the type of the left side. Null when the text has no binary operator.
        /// </summary>
        internal static IExpression ParseAndTypifyBinary(LanguageModelManager manager, Guid guidApplication, string stText, int nSignatureId, out IEnumerable<IMessage> messages)
        {
            messages = new IMessage[0];
            string stClean = Regex.Replace(stText ?? string.Empty, @"\{[^}]*\}", " ").Trim();
            for (int level = 0; level < s_binaryLevels.Length; level++)
            {
                int nDepth = 0;
                for (int i = stClean.Length - 1; i > 0; i--)
                {
                    char c = stClean[i];
                    if (c == ')') nDepth++;
                    else if (c == '(') nDepth--;
                    if (nDepth != 0)
                        continue;
                    foreach (string op in s_binaryLevels[level])
                    {
                        if (i + op.Length > stClean.Length || string.Compare(stClean, i, op, 0, op.Length, StringComparison.OrdinalIgnoreCase) != 0)
                            continue;
                        bool bWord = char.IsLetter(op[0]);
                        if (bWord && (char.IsLetterOrDigit(stClean[i - 1]) || i + op.Length < stClean.Length && char.IsLetterOrDigit(stClean[i + op.Length])))
                            continue;
                        if (!bWord && (op == "<" || op == ">" || op == "=") && (stClean[i - 1] == '<' || stClean[i - 1] == '>' || stClean[i - 1] == ':'))
                            continue;
                        if (!bWord && (op == "<" || op == ">") && i + 1 < stClean.Length && (stClean[i + 1] == '=' || stClean[i + 1] == '>'))
                            continue;
                        string stLeft = stClean.Substring(0, i).Trim(), stRight = stClean.Substring(i + op.Length).Trim();
                        if (stLeft.Length == 0 || stRight.Length == 0)
                            continue;
                        IExpression left = manager.ParseAndTypifyExpression(guidApplication, stLeft, nSignatureId, out IEnumerable<IMessage> leftMessages);
                        IExpression right = manager.ParseAndTypifyExpression(guidApplication, stRight, nSignatureId, out IEnumerable<IMessage> rightMessages);
                        messages = leftMessages.Concat(rightMessages).ToList();
                        if (left == null || right == null)
                            return null;
                        bool bBool = level <= 1 ? left.Type?.Class == TypeClass.Bool : level == 2;
                        var result = new StandInBuiltExpression(stLeft + " " + op + " " + stRight);
                        result.Info = new StandInIdentifierInfo { CompiledType = bBool ? new StandInType("BOOL", null) : left.Type as StandInType };
                        return result;
                    }
                }
            }
            return null;
        }

        internal class DataManager : IDataManager, IArea
        {
            public IArea[] Areas => new IArea[] { this };
            public int Index => 1;
            public uint Size => 0x10000;
            public DataSegmentFlags Flags => DataSegmentFlags.Data;
        }

        internal class StandInVarRef : IVarRef3
        {
            public StandInVarRef(Guid guidApplication, IExpression expression, IAddressInfo address)
            {
                ApplicationGuid = guidApplication;
                WatchExpression = expression;
                AddressInfo = address;
            }

            public IExpression WatchExpression { get; }
            public IAddressInfo AddressInfo { get; }
            public Guid ApplicationGuid { get; }
            public IExpression InstancePathExpression => null;
            public bool GetFlag(VarRefFlag flag) => false;
        }

        internal class StandInAddress : IAbsoluteAddressInfo
        {
            public StandInAddress(int nArea, int nOffset, int nSize)
            {
                Area = nArea;
                Offset = nOffset;
                Size = nSize;
            }

            public int Area { get; }
            public int Offset { get; }
            public int Size { get; }
        }

        /// <summary>Typifies by resolving the expression's text in the application (and POU) again.</summary>
        internal class Typifier : IExpressionTypifier6
        {
            private readonly LanguageModelManager _manager;
            private readonly Guid _guidApplication;
            private readonly int _nSignatureId;

            public Typifier(LanguageModelManager manager, Guid guidApplication, int nSignatureId)
            {
                _manager = manager;
                _guidApplication = guidApplication;
                _nSignatureId = nSignatureId;
            }

            /// <summary>An expression the builder made from typified parts counts as typified.</summary>
            public void TypifyAndCheckExpression(IExpression expression, out IEnumerable<IMessage> messages)
            {
                if (expression is StandInBuiltExpression)
                {
                    messages = new IMessage[0];
                    return;
                }
                IExpression typed = _manager.ParseAndTypifyExpression(_guidApplication, expression?.ToString() ?? string.Empty, _nSignatureId, out messages);
                if (!messages.Any() && typed?.Type == null)
                    messages = new IMessage[] { new StandInMessage(Severity.Error, "Unknown identifier in '" + expression + "'") };
            }

            public void TypifyExpression(IExpression expression)
            {
                if (expression is StandInExpression standIn)
                    (_manager.GetCompileContext(_guidApplication) as StandInContext)?.Resolve(standIn, null);
            }

            public void TypifyAndCheckStatement(IStatement statement, ref IEnumerable<IMessage> messages)
            {
                if (messages == null)
                    messages = new IMessage[0];
            }
        }
    }
}
