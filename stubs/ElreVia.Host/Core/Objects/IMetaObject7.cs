// Stand-in for the IDE's meta object, version 7: the type guids of the object, its embedded
// objects and properties, and what was missing when it was loaded.
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IMetaObject7 : IMetaObject
    {
        IIncompleteDeserializationInfo IncompleteDeserializationInfo { get; }
        Guid ObjectTypeGuid { get; }
        Guid[] EmbeddedObjectTypeGuids { get; }
        Guid[] PropertyTypeGuids { get; }
    }
}
