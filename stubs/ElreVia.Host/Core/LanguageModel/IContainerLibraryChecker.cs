// Stand-in for the IDE's compiler interface (PELTELOR.ElreVia.Core.LanguageModel): the library manager's check of a container library, called by the build;
// declaration only.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IContainerLibraryChecker
    {
        IEnumerable<IContainerLibIssue> CheckContainerLibrary(bool bCheckAllPoolObjects, ILMCompiledApplicationSet cas);
    }
}
