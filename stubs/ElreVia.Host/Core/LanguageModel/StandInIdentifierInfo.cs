// Stand-in compiler: what an identifier or access path resolves to.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInIdentifierInfo : IIdentifierInfo
    {
        public string Name { get; internal set; }
        public ISignature Signature { get; internal set; }
        public ISignature ContainingSignature { get; internal set; }
        public IVariable Variable { get; internal set; }
        public IType Type => CompiledType;
        internal StandInType CompiledType { get; set; }
        public IdentifierInfoFlag Flags { get; internal set; }
    }
}
