// Stand-in for the IDE's event args of a refactoring step (PELTELOR.ElreVia.Refactoring);
// declaration only.
using System;

namespace PELTELOR.ElreVia.Refactoring
{
    public class RefactoringExecutionPerformerEventArgs : EventArgs
    {
    }
}
