// Stand-in for the IDE's choice whether a download also creates the boot project
// (PELTELOR.ElreVia.Core.Online).
namespace PELTELOR.ElreVia.Core.Online
{
    public enum BootProjectTransferMode
    {
        Default,
        Create,
        DontCreate
    }
}
