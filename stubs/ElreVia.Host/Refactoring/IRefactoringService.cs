// Stand-in for the IDE's refactoring service (PELTELOR.ElreVia.Refactoring); declaration only.
namespace PELTELOR.ElreVia.Refactoring
{
    public interface IRefactoringService
    {
        IRefactoringHelper Helper { get; }
    }
}
