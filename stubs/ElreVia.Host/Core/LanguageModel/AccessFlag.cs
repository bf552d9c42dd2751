// Stand-in for the IDE's kind of access of a cross reference.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public enum AccessFlag
    {
        None,
        ReadAccess,
        WriteAccess,
        Declaration,
        Call
    }
}
