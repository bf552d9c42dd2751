// Stand-in for the IDE's object capability interface IKnowMyOrderedSubObjectsInAdvance (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IKnowMyOrderedSubObjectsInAdvance
    {
    }
}
