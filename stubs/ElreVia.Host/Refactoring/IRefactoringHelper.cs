// Stand-in for the IDE's refactoring helper (PELTELOR.ElreVia.Refactoring): refactoring of an
// object done on its embedded objects; declaration only.
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Refactoring
{
    public interface IRefactoringHelper
    {
        bool CheckRefactoringSupportForEmbeddedObjects(Type operation, IEmbeddedObject[] embeddedObjects);
        bool PerformRefactoringForEmbeddedObjects(RefactoringExecutionPerformerEventArgs refactoringEvent, ICrossRefCollection crossReferences, IEmbeddedObject[] embeddedObjects);
    }
}
