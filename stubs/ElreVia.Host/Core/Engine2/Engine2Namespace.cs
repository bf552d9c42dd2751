// Stand-in for the IDE's namespace PELTELOR.ElreVia.Core.Engine2: 028 imports it and uses none of
// its types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.Core.Engine2
{
    internal static class Engine2Namespace { }
}
