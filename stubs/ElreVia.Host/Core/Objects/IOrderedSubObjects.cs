// Stand-in for the IDE's object with ordered children (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IOrderedSubObjects { }
}
