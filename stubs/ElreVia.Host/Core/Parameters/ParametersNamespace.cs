// Stand-in for the IDE's namespace PELTELOR.ElreVia.Core.Parameters: part 015 imports it and uses none of
// its types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.Core.Parameters
{
    internal static class ParametersNamespace { }
}
