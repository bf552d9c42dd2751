// Stand-in compiler: a signature parsed from the ST declaration of a POU, DUT or variable list,
// with its variables, attributes and comment.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInSignature : ISignature6, ISignature4
    {
        internal readonly List<StandInVariable> Variables = new List<StandInVariable>();
        internal readonly Dictionary<string, string> Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal readonly HashSet<SignatureFlag> Flags = new HashSet<SignatureFlag>();

        public int Id { get; internal set; }
        public string Name => OrgName.ToUpperInvariant();
        public string OrgName { get; internal set; }
        public Operator POUType { get; internal set; }
        public Guid ObjectGuid { get; internal set; }
        public Guid ParentObjectGuid { get; internal set; }
        public string LibraryPath { get; internal set; }
        public string Comment { get; internal set; }
        public int PrecompileParentId { get; internal set; } = -1;
        public int ParentSignatureId => PrecompileParentId;
        public IDataLocation FPDataLocation => null;
        public int PrecompileBaseSignatureId { get; internal set; } = -1;
        internal string BaseName { get; set; }
        internal string ReturnType { get; set; }
        internal int ProjectHandle { get; set; }
        internal string AliasOf { get; set; }

        public IVariable[] All => Variables.Cast<IVariable>().ToArray();

        public IVariable[] Inputs => Variables.Where(v => v.GetFlag(VarFlag.VARFLAG_INPUT)).Cast<IVariable>().ToArray();

        public IVariable this[string stName] => Variables.FirstOrDefault(v => string.Equals(v.OrgName, stName, StringComparison.OrdinalIgnoreCase));

        public bool GetFlag(SignatureFlag flag) => Flags.Contains(flag);

        public bool HasAttribute(string stAttribute) => Attributes.ContainsKey(stAttribute);

        public string GetAttributeValue(string stAttribute) => Attributes.TryGetValue(stAttribute, out string value) ? value : null;

        public override string ToString() => OrgName;
    }
}
