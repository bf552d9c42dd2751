// Stand-in for the IDE's namespace PELTELOR.ElreVia.CmpEngine: 028 imports it and uses none of its
// types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.CmpEngine
{
    internal static class CmpEngineNamespace { }
}
