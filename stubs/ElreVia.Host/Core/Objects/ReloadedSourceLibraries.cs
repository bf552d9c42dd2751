// Stand-in for the IDE's source libraries loaded for debugging (PELTELOR.ElreVia.Core.Objects): no
// source library is loaded here, and none can be.
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
    [TypeGuid("{9a4e2c71-5d38-4b16-8f07-2e6c1b3d4a95}")]
    public class ReloadedSourceLibraries : IReloadedSourceLibraries
    {
        public bool HasSourceLibrary(int nCompiledProjectHandle) => false;
        public int GetSourceLibraryProjectHandle(int nCompiledProjectHandle) => -1;
        public int GetSourceLibraryProjectHandleOrAskForLoad(int nCompiledProjectHandle) => -1;
    }
}
