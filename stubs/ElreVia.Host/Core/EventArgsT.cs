// Stand-in for the IDE's generic event args carrying one value (PELTELOR.ElreVia.Core); declaration only.
namespace PELTELOR.ElreVia.Core
{
    public class EventArgsT<T> : System.EventArgs { }
}
