// Stand-in for the IDE's namespace PELTELOR.ElreVia.ObjectsWin: part 014 imports it and uses none of
// its types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.ObjectsWin
{
    internal static class ObjectsWinNamespace { }
}
