// Stand-in for the IDE's list of source libraries loaded for debugging (PELTELOR.ElreVia.Core.Objects);
// declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IReloadedSourceLibraries
    {
        bool HasSourceLibrary(int nCompiledProjectHandle);
        /// <summary>The handle of the source library project loaded for the compiled one, or -1.</summary>
        int GetSourceLibraryProjectHandle(int nCompiledProjectHandle);
        /// <summary>The same, loading the source library first if the user agrees; -1 if not.</summary>
        int GetSourceLibraryProjectHandleOrAskForLoad(int nCompiledProjectHandle);
    }
}
