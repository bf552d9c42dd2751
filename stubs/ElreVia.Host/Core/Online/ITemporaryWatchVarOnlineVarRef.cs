// Stand-in for the IDE's online reference of a temporary watch variable; declaration only.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface ITemporaryWatchVarOnlineVarRef
    {
    }
}
