// Stand-in for the IDE's base interface of stored objects and their parts (PELTELOR.ElreVia.Core.Objects); declaration only.
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IGenericObject { }
}
