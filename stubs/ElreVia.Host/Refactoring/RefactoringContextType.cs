// Stand-in for the IDE's kinds of refactoring context (PELTELOR.ElreVia.Refactoring).
namespace PELTELOR.ElreVia.Refactoring
{
    public enum RefactoringContextType
    {
        NoContext,
        Transition
    }
}
