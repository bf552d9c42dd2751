// Stand-in for the IDE's meta object stub (PELTELOR.ElreVia.Core.Objects): the cheap view of an
// object (name, type, place in the tree) that needs no loading of the object itself.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IMetaObjectStub
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        string Name { get; }
        Guid Namespace { get; }
        Type ObjectType { get; }
        /// <summary>The types of the embedded objects of the object, or null.</summary>
        Type[] EmbeddedObjectTypes { get; }
        Guid[] SubObjectGuids { get; }
        Guid ParentObjectGuid { get; }
        int Index { get; }
        IObjectProperty[] Properties { get; }
        IObjectProperty GetProperty(Guid propertyGuid);
    }
}
