// Stand-in for the IDE's online reference through a pointer; declaration only.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IPointerOnlineVarRef
    {
    }
}
