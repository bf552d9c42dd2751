// Stand-in for the IDE's compiler interface (PELTELOR.ElreVia.Core.LanguageModel): the library manager's check of a namespace against the libraries, called by the build;
// declaration only.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface INamespaceConflictChecker
    {
        IEnumerable<INamespaceConflictIssue> CheckConflictingNamespace(string stNamespace);
    }
}
