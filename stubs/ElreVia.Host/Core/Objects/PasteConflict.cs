// Stand-in for the IDE's conflict of a structured-view paste: an object to be pasted whose name is
// taken under the target. As a meta object stub it names the existing object that is in the way.
using System;
using System.Linq;

namespace PELTELOR.ElreVia.Core.Objects
{
    public class PasteConflict : IMetaObjectStub
    {
        public PasteConflict(string stName, Guid existingObjectGuid, Guid newParentObjectGuid, Guid newObjectGuid, IObject newObject, IObjectProperty[] newProperties, object internalData)
        {
            Name = stName;
            ObjectGuid = existingObjectGuid;
            ParentObjectGuid = newParentObjectGuid;
            NewObjectGuid = newObjectGuid;
            NewObject = newObject;
            Properties = newProperties ?? new IObjectProperty[0];
            InternalData = internalData;
        }

        public Guid NewObjectGuid { get; }
        public IObject NewObject { get; }
        public object InternalData { get; }

        public int ProjectHandle => -1;
        public Guid ObjectGuid { get; }
        public string Name { get; }
        public Guid Namespace => Guid.Empty;
        public Type ObjectType => NewObject?.GetType();
        public Type[] EmbeddedObjectTypes => null;
        public Guid[] SubObjectGuids => new Guid[0];
        public Guid ParentObjectGuid { get; }
        public int Index => -1;
        public IObjectProperty[] Properties { get; }
        public IObjectProperty GetProperty(Guid propertyGuid) => Properties.FirstOrDefault(p => Components.TypeGuidAttribute.FromObject(p).Guid == propertyGuid);
    }
}
