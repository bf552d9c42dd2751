// Stand-in for the IDE's namespace PELTELOR.ElreVia.Core.Storage: 007 imports it and uses none of its
// types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.Core.Storage
{
    internal static class StorageNamespace { }
}
