// Stand-in for the IDE's namespace PELTELOR.ElreVia.LibraryDocumentation: 020 imports it and uses
// none of its types, so this marker only makes the namespace exist.
namespace PELTELOR.ElreVia.LibraryDocumentation
{
    internal static class LibraryDocumentationNamespace { }
}
