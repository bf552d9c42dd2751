// Stand-in compiler: what the online layer asks of it. Variables get absolute addresses in data
// area 1, handed out in the order they are first watched (size by type: BOOL/BYTE 1, INT/WORD 2,
// DINT/REAL/TIME 4, LINT/LREAL 8, STRING(n) n+1, WSTRING(n) 2(n+1)); the code and data ids of an
// application are name-based GUIDs of its sources, so they change when the code changes.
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
            string stKey = guidApplication + "|" + stExpression.Trim().ToUpperInvariant();
            lock (s_varRefs)
            {
                if (!s_varRefs.TryGetValue(stKey, out StandInVarRef varRef))
                {
                    int nSize = SizeOf(type);
                    s_nextOffset.TryGetValue(guidApplication, out int nOffset);
                    s_nextOffset[guidApplication] = nOffset + ((nSize + 3) & ~3);
                    varRef = new StandInVarRef(guidApplication, expression, new StandInAddress(1, nOffset, nSize));
                    s_varRefs[stKey] = varRef;
                }
                return varRef;
            }
        }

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
