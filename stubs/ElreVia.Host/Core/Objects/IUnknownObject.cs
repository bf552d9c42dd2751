// Stand-in for the IDE's marker of an object whose type is not installed (PELTELOR.ElreVia.Core.Objects).
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IUnknownObject : IObject
    {
    }
}
