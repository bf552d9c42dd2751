// Stand-in compiler: the precompile and compile context of an application (or of a whole project
// or library): the signatures parsed from its objects, name resolution of identifiers and access
// paths, and the search for identifiers that have no declaration.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    /// <summary>One object with ST text: its declaration and implementation.</summary>
    internal class StandInSource
    {
        public int ProjectHandle;
        public Guid ObjectGuid;
        public Guid ParentGuid;
        public Guid ApplicationGuid;
        public string Name;
        public Type ObjectType;
        public string Declaration;
        public string Implementation;
        public StandInSignature Signature;
        /// <summary>Set where a library's object joins an application's context: the library's id.</summary>
        public string LibraryPath;

        public string Key => ObjectGuid + "|" + ParentGuid + "|" + Name + "|" + Declaration + "|" + Implementation;
    }

    internal class StandInContext : IPreCompileContext12, ICompileContext20, IPrecompileScope2, IPrecompileScope, ILibraryTable4, IPreCompileContext2, ILMPreCompileSet, ILMCompiledApplicationSet
    {
        private readonly List<StandInSignature> _signatures = new List<StandInSignature>();

        internal StandInContext(Guid applicationGuid, string stLibraryPath, IEnumerable<StandInSource> sources, int nIdBase)
        {
            ApplicationGuid = applicationGuid;
            LibraryPath = stLibraryPath;
            Sources = sources.ToList();
            foreach (StandInSource source in Sources.Where(s => s.Declaration != null))
            {
                StandInSignature sig = StandInDeclarationParser.Parse(source.Declaration, source.Name, source.ProjectHandle, source.ObjectGuid, 0, this);
                sig.ParentObjectGuid = source.ParentGuid;
                sig.LibraryPath = source.LibraryPath ?? stLibraryPath;
                source.Signature = sig;
                _signatures.Add(sig);
            }
            // actions and methods without a declaration of their own belong to their POU
            foreach (StandInSource source in Sources.Where(s => s.Declaration == null && s.Implementation != null))
            {
                StandInSource parent = Sources.FirstOrDefault(s => s.ObjectGuid == source.ParentGuid && s.Signature != null);
                if (parent == null)
                    continue;
                var sig = new StandInSignature { OrgName = source.Name, ObjectGuid = source.ObjectGuid, ParentObjectGuid = source.ParentGuid, POUType = Operator.Action,
                    ProjectHandle = source.ProjectHandle, LibraryPath = source.LibraryPath ?? stLibraryPath };
                source.Signature = sig;
                _signatures.Add(sig);
            }
            for (int i = 0; i < _signatures.Count; i++)
                _signatures[i].Id = nIdBase + i;
            foreach (StandInSignature sig in _signatures)
            {
                if (sig.BaseName != null && FindSignature(sig.BaseName) is StandInSignature b)
                    sig.PrecompileBaseSignatureId = b.Id;
                if (sig.POUType == Operator.Action || sig.POUType == Operator.Method)
                    sig.PrecompileParentId = (GetSignature(sig.ParentObjectGuid) as StandInSignature)?.Id ?? -1;
            }
        }

        internal List<StandInSource> Sources { get; }

        /// <summary>The compiled POUs of the application once they were asked for (StandInOnlineModel.Compile).</summary>
        internal List<StandInOnlineModel.CompiledPOU> CompiledPOUs { get; set; }

        internal IEnumerable<StandInSignature> Signatures => _signatures;

        public Guid ApplicationGuid { get; }

        public string LibraryPath { get; }

        public ILibraryTable LibraryTable => this;

        public ISignature[] AllSignatures => _signatures.Cast<ISignature>().ToArray();

        public ISignature[] AllSignaturesFlat => AllSignatures;

        public IMemorySettings3 MemorySettings => new StandInPreCompileSet(ApplicationGuid);

        /// <summary>No code is generated here, so no POU has a compiled form.</summary>

        public ISignature GetSignature(Guid objectGuid) => _signatures.FirstOrDefault(s => s.ObjectGuid == objectGuid);

        public ISignature GetSignatureById(int nSignatureId) => _signatures.FirstOrDefault(s => s.Id == nSignatureId);

        public ISignature this[int nSignatureId] => GetSignatureById(nSignatureId);

        public IScope CreateGlobalIScope() => this;

        public IScope CreateIScope(int nSignatureId) => this;

        public IScope CreateOnlineExpressionScope(int nSignatureId) => this;

        public ICodegenerator Codegenerator => StandInCodegenerator.Instance;

        public bool bFastOnlineChange => false;

        /// <summary>The stand-in's memory: code area 0 and data area 1 (as the download has them).</summary>
        public IDataManager GetDataManager() => new StandInOnlineModel.DataManager();

        public ICompiledPOU GetCompiledPOU(Guid objectGuid) => StandInOnlineModel.Compile(this).FirstOrDefault(p => p.ObjectGuid == objectGuid);

        public IBreakpoint GetBreakpointByCodePosition(ushort area, uint offset, out ICompiledPOU compiledPOU)
            => StandInOnlineModel.GetBreakpointByCodePosition(this, area, offset, out compiledPOU);

        public ISignature FindSignatureGlobal(string stName) => FindSignature(stName);

        public IPrecompileScope CreatePrecompileScope(Guid objectGuid) => this;

        public IScope NewLocalScope(ISignature signature) => this;

        public bool? GetQualifiedOnlyRecursive(IPreCompileContext pcc, string stLibraryPath) => false;

        public string GetLocalLibraryNamespaceRecursive(IPreCompileContext pcc, string stLibraryPath) => null;

        internal StandInSignature FindSignature(string stName)
        {
            return _signatures.FirstOrDefault(s => string.Equals(s.OrgName, stName, StringComparison.OrdinalIgnoreCase) && s.POUType != Operator.Action);
        }

        internal StandInSource FindSource(Guid objectGuid) => Sources.FirstOrDefault(s => s.ObjectGuid == objectGuid);

        /// <summary>A variable of the signature, its base signatures or (for an action) its POU.</summary>
        internal StandInVariable FindVariable(StandInSignature sig, string stName)
        {
            var seen = new HashSet<StandInSignature>();
            while (sig != null && seen.Add(sig))
            {
                if (sig[stName] is StandInVariable v)
                    return v;
                sig = sig.PrecompileBaseSignatureId >= 0 ? (StandInSignature)GetSignatureById(sig.PrecompileBaseSignatureId)
                    : sig.PrecompileParentId >= 0 ? (StandInSignature)GetSignatureById(sig.PrecompileParentId) : null;
            }
            return null;
        }

        /// <summary>The signature a type names (aliases followed).</summary>
        internal StandInSignature SignatureOfType(StandInType type)
        {
            var seen = new HashSet<StandInSignature>();
            StandInSignature sig = type == null ? null : FindSignature(type.Text);
            while (sig != null && sig.GetFlag(SignatureFlag.IsAlias) && seen.Add(sig))
                sig = FindSignature(sig.AliasOf);
            return sig;
        }

        private StandInType TypeOf(StandInSignature sig) => new StandInType(sig.OrgName, this);

        public IIdentifierInfo[] GetIdentifierInfo(Guid objectGuid, string stExpression)
        {
            StandInSignature scope = GetSignature(objectGuid) as StandInSignature;
            StandInExpression expr = StandInExpression.Parse(stExpression);
            StandInIdentifierInfo info = Resolve(expr, scope);
            return info == null ? new IIdentifierInfo[0] : new IIdentifierInfo[] { info };
        }

        /// <summary>Resolves an expression (and its parts) in the scope of a signature.</summary>
        internal StandInIdentifierInfo Resolve(StandInExpression expr, StandInSignature scope)
        {
            StandInIdentifierInfo info = ResolveCore(expr, scope);
            if (info != null)
            {
                info.Name = expr.Text;
                info.ContainingSignature = scope;
            }
            expr.Info = info;
            return info;
        }

        private StandInIdentifierInfo ResolveCore(StandInExpression expr, StandInSignature scope)
        {
            switch (expr)
            {
                case StandInThisExpression _:
                    return scope == null ? null : new StandInIdentifierInfo { Signature = scope, CompiledType = TypeOf(scope), Flags = IdentifierInfoFlag.Signature };
                case StandInBaseExpression _:
                    StandInSignature b = scope == null || scope.PrecompileBaseSignatureId < 0 ? null : (StandInSignature)GetSignatureById(scope.PrecompileBaseSignatureId);
                    return b == null ? null : new StandInIdentifierInfo { Signature = b, CompiledType = TypeOf(b), Flags = IdentifierInfoFlag.Signature };
                case StandInVariableExpression v:
                    return ResolveName(v.Name, scope);
                case StandInDerefExpression d:
                    StandInIdentifierInfo inner = Resolve(d.Inner, scope);
                    if (inner == null) return null;
                    if (d.Inner is StandInThisExpression || d.Inner is StandInBaseExpression) return inner;
                    return new StandInIdentifierInfo { Signature = inner.Signature, Variable = inner.Variable, CompiledType = inner.CompiledType?.ElementType, Flags = inner.Flags };
                case StandInIndexAccessExpression ix:
                    StandInIdentifierInfo arr = Resolve(ix.VarExpression, scope);
                    foreach (StandInExpression access in ix.AccessExpressions)
                        Resolve(access, scope);
                    if (arr == null) return null;
                    return new StandInIdentifierInfo { Signature = arr.Signature, Variable = arr.Variable, CompiledType = arr.CompiledType?.ElementType, Flags = arr.Flags };
                case StandInCompoAccessExpression c:
                    StandInIdentifierInfo left = Resolve(c.LeftExpression, scope);
                    if (left == null) return null;
                    StandInSignature owner = left.Variable == null && left.Signature is StandInSignature ls && (ls.POUType == Operator.GVL || ls.GetFlag(SignatureFlag.IsEnum))
                        ? ls : SignatureOfType(left.CompiledType);
                    StandInVariable member = owner == null ? null : FindVariable(owner, ((StandInVariableExpression)c.RightExpression).Name);
                    if (member == null) return null;
                    var result = new StandInIdentifierInfo { Signature = member.Owner, Variable = member, CompiledType = member.CompiledType,
                        Flags = IdentifierInfoFlag.Member | (left.Flags & IdentifierInfoFlag.GlobalScope) };
                    c.RightExpression.Info = result;
                    return result;
                case StandInAssignmentExpression a:
                    Resolve(a.RightExpression, scope);
                    return Resolve(a.LeftExpression, scope);
            }
            return null;
        }

        private StandInIdentifierInfo ResolveName(string stName, StandInSignature scope)
        {
            StandInVariable local = scope == null ? null : FindVariable(scope, stName);
            if (local != null)
                return new StandInIdentifierInfo { Signature = local.Owner, Variable = local, CompiledType = local.CompiledType, Flags = IdentifierInfoFlag.LocalVariable };
            foreach (StandInSignature gvl in _signatures.Where(s => s.POUType == Operator.GVL))
                if (gvl[stName] is StandInVariable global)
                    return new StandInIdentifierInfo { Signature = gvl, Variable = global, CompiledType = global.CompiledType, Flags = IdentifierInfoFlag.GlobalVariable | IdentifierInfoFlag.GlobalScope };
            StandInSignature sig = FindSignature(stName);
            if (sig != null)
                return new StandInIdentifierInfo { Signature = sig, CompiledType = TypeOf(sig), Flags = IdentifierInfoFlag.Signature | IdentifierInfoFlag.GlobalScope };
            return null;
        }

        public IDeclarationInfo[] ParseForUnknownIdentifiers(string stContent, string stPOU, string stAction)
        {
            StandInSignature scope = FindSignature(stPOU);
            if (!string.IsNullOrEmpty(stAction) && scope != null)
                scope = _signatures.FirstOrDefault(s => s.ParentObjectGuid == scope.ObjectGuid && string.Equals(s.OrgName, stAction, StringComparison.OrdinalIgnoreCase)) ?? scope;
            List<StandInLexer.Lexeme> tokens = StandInLexer.Tokenize(stContent ?? string.Empty)
                .Where(t => t.Id != StandInLexer.Comment && t.Id != StandInLexer.DocComment && t.Id != StandInLexer.Pragma).ToList();
            var result = new List<IDeclarationInfo>();
            for (int i = 0; i < tokens.Count; i++)
            {
                StandInLexer.Lexeme t = tokens[i];
                if (t.Id != StandInLexer.Identifier || i > 0 && tokens[i - 1].Text == ".")
                    continue;
                if (ResolveName(t.Text, scope) != null || result.Any(r => string.Equals(r.Name, t.Text, StringComparison.OrdinalIgnoreCase)))
                    continue;
                result.Add(new StandInDeclarationInfo { Name = t.Text, Position = t.Start, ProposedType = ProposeType(tokens, i, scope) });
            }
            return result.ToArray();
        }

        /// <summary>The type of a literal or variable assigned to or from the identifier; BOOL otherwise.</summary>
        private string ProposeType(List<StandInLexer.Lexeme> tokens, int i, StandInSignature scope)
        {
            StandInLexer.Lexeme? other = null;
            if (i + 2 < tokens.Count && tokens[i + 1].Text == ":=")
                other = tokens[i + 2];
            else if (i >= 2 && tokens[i - 1].Text == ":=")
                other = tokens[i - 2];
            if (other == null)
                return "BOOL";
            switch (other.Value.Id)
            {
                case StandInLexer.Int: return "INT";
                case StandInLexer.Real: return "REAL";
                case StandInLexer.String: return "STRING";
                case StandInLexer.WString: return "WSTRING";
                case StandInLexer.Duration: return other.Value.Text.StartsWith("L", StringComparison.OrdinalIgnoreCase) ? "LTIME" : "TIME";
                case StandInLexer.Date: return "DATE";
                case StandInLexer.DateAndTime: return "DT";
                case StandInLexer.TOD: return "TOD";
                case StandInLexer.Identifier:
                    // the access path that starts (after :=) or ends (before :=) with the identifier
                    int from = tokens.IndexOf(other.Value), to = from;
                    if (from == i + 2)
                        while (to + 1 < tokens.Count && (tokens[to + 1].Text == "." || tokens[to + 1].Text == "^" || tokens[to].Text == "." && tokens[to + 1].Id == StandInLexer.Identifier)) to++;
                    StandInExpression path = StandInExpression.Parse(string.Concat(tokens.Skip(from).Take(to - from + 1).Select(t => t.Text)));
                    return Resolve(path, scope)?.CompiledType?.ToString() ?? "BOOL";
            }
            return "BOOL";
        }

        private class StandInDeclarationInfo : IDeclarationInfo
        {
            public string Name { get; set; }
            public long Position { get; set; }
            public string ProposedType { get; set; }
        }
    }
}
