// Stand-in for the IDE's namespace PELTELOR.ElreVia.Core.Utilities: 019's listener interfaces import
// it and use none of its types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.Core.Utilities
{
    internal static class UtilitiesNamespace { }
}
