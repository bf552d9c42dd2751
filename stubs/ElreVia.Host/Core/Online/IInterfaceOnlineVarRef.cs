// Stand-in for the IDE's online reference of an interface variable; declaration only.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IInterfaceOnlineVarRef
    {
    }
}
