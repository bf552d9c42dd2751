// Stand-in for the IDE's meta object, version 2 (PELTELOR.ElreVia.Core.Objects): the object in it can
// be replaced by another (a restored one).
namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IMetaObject2 : IMetaObject
    {
        void ReplaceObject(IObject obj);
    }
}
