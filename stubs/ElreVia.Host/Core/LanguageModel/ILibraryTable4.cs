// Stand-in for the IDE's library table, version 4 (qualified-only and namespaces).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILibraryTable4 : ILibraryTable
    {
        bool? GetQualifiedOnlyRecursive(IPreCompileContext pcc, string stLibraryPath);
        string GetLocalLibraryNamespaceRecursive(IPreCompileContext pcc, string stLibraryPath);
    }
}
