// Stand-in for the IDE's namespace PELTELOR.ElreVia.Core.Attributes: part 015 imports it and uses none of
// its types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.Core.Attributes
{
    internal static class AttributesNamespace { }
}
