// Stand-in for the IDE's namespace PELTELOR.ElreVia.Online: 024 imports it and uses none of its
// types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.Online
{
    internal static class OnlineNamespace { }
}
