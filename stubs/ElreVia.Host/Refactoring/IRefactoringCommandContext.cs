// Stand-in for the IDE's refactoring context of an object (PELTELOR.ElreVia.Refactoring);
// declaration only.
using System;

namespace PELTELOR.ElreVia.Refactoring
{
    public interface IRefactoringCommandContext
    {
        RefactoringContextType GetRefactoringContext(out Guid signatureGuid, out string stDescription);
    }
}
