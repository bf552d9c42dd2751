// Stand-in for the IDE's PLC logic object: the node below a device that holds its applications.
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.PlcLogicObject
{
    [TypeGuid("{54e670e8-e40e-4dfe-a4ba-d75a763c7046}")]
    [StorageVersion("3.3.0.0")]
    public class PlcLogic : GenericObject2, IPlcLogicObject
    {
        public IMetaObject MetaObject { get; set; }
        public Guid Namespace => Guid.Empty;
        public IEmbeddedObject[] EmbeddedObjects => null;
        public IUniqueIdGenerator UniqueIdGenerator => null;
        public bool CheckName(string stName) => !string.IsNullOrEmpty(stName);
        public bool CanRename => true;
        public string GetPositionText(long nPosition) => MetaObject?.Name ?? string.Empty;
        public bool AcceptsParentObject(IObject parentObject) => parentObject is IDeviceObject;
        public bool AcceptsChildObject(Type childObjectType) => true;
        public int CheckRelationships(IObject parentObject, IObject[] childObjects) => 0;
        public string GetContentString(ref long nPosition, ref int nLength, bool bWord = false) => null;
    }
}
