// Stand-in for the IDE's signature flags.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public enum SignatureFlag : ulong
    {
        IsAlias,
        IsEnum,
        Interface,
        FunctionBlock,
        Program,
        Function,
        Hidden,
        Navigator,
        ExportedDuringCompileTime
    }
}
