// Stand-in compiler: one declared variable (name, type, initial value, comment, address, flags,
// attributes and where it is declared).
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInVariable : IVariable
    {
        internal readonly Dictionary<string, string> Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal readonly HashSet<VarFlag> Flags = new HashSet<VarFlag>();

        public string Name => OrgName.ToUpperInvariant();
        public string OrgName { get; internal set; }
        public IType Type => CompiledType;
        public IType OriginalType => CompiledType;
        internal StandInType CompiledType { get; set; }
        public IExpression Initial { get; internal set; }
        public string Comment { get; internal set; }
        public ISourcePosition SourcePosition { get; internal set; }
        internal string Address { get; set; }
        public IDataLocation DataLocation => null;
        internal StandInSignature Owner { get; set; }

        public bool GetFlag(VarFlag flag) => Flags.Contains(flag);

        public bool HasFlag(VarFlag flags) => GetFlag(flags)
            || flags == (VarFlag.StaticVar | VarFlag.ConstVar) && (GetFlag(VarFlag.StaticVar) || GetFlag(VarFlag.ConstVar));

        public bool HasAttribute(string stAttribute) => Attributes.ContainsKey(stAttribute);

        public string GetAttributeValue(string stAttribute) => Attributes.TryGetValue(stAttribute, out string value) ? value : null;

        public override string ToString() => OrgName;
    }
}
