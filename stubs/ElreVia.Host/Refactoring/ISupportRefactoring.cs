// Stand-in for the IDE's interface of objects that take part in refactorings
// (PELTELOR.ElreVia.Refactoring); declaration only.
using System;

namespace PELTELOR.ElreVia.Refactoring
{
    public interface ISupportRefactoring
    {
        bool Supports(Type operation);
        bool Perform(RefactoringExecutionPerformerEventArgs refactoringEvent, ICrossRefCollection crossReferences);
    }
}
