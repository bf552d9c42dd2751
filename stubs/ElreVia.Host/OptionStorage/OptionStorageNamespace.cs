// Stand-in for the IDE's namespace PELTELOR.ElreVia.OptionStorage: 007 imports it and uses none of
// its types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.OptionStorage
{
    internal static class OptionStorageNamespace { }
}
