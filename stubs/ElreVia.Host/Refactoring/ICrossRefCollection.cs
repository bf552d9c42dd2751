// Stand-in for the IDE's cross references of a refactoring (PELTELOR.ElreVia.Refactoring);
// declaration only.
namespace PELTELOR.ElreVia.Refactoring
{
    public interface ICrossRefCollection
    {
    }
}
