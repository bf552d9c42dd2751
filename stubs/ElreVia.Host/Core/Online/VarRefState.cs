// Stand-in for the IDE's state of an online variable reference. Valid (014, 024) and Downloaded
// (018) both name the state of a reference with a value: Downloaded is an alias of Valid.
namespace PELTELOR.ElreVia.Core.Online
{
    public enum VarRefState
    {
        Valid,
        DownloadInvalidated,
        ComError,
        Destructed,
        Downloaded = Valid
    }
}
