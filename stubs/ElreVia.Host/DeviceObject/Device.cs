// Stand-in for the IDE's device object: the stand-in PLC device in the project tree. Its target
// settings come from the stand-in device's settings file (StandInTargetSettings).
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.DeviceObject
{
    [TypeGuid("{7ff8c4d3-e385-41c7-8577-9358e7c3f048}")]
    [StorageVersion("3.3.0.0")]
    public class Device : GenericObject2, IDeviceObject5
    {
        [DefaultSerialization("DeviceIdentification")] private DeviceIdentification _id = new DeviceIdentification();
        [DefaultSerialization("SimulationMode")] private bool _bSimulationMode;
        [DefaultSerialization("CommunicationAddress")] private string _stCommunicationAddress = "local";

        public IMetaObject MetaObject { get; set; }
        public IDeviceIdentification DeviceIdentification => _id;
        public IDeviceIdentification DeviceIdentificationNoSimulation => _id;
        public bool SimulationMode { get { return _bSimulationMode; } set { _bSimulationMode = value; } }
        /// <summary>The address of the stand-in device (ELREVIA.Online.Services.StandInDevice) it connects to.</summary>
        public string CommunicationAddress { get { return _stCommunicationAddress; } set { _stCommunicationAddress = value; } }
        /// <summary>The device is described by its object's name.</summary>
        public IDeviceInfo DeviceInfo => new NamedDeviceInfo(MetaObject?.Name);

        private class NamedDeviceInfo : IDeviceInfo
        {
            public NamedDeviceInfo(string stName) { Name = stName; }
            public string Name { get; }
        }
        public Guid Namespace => Guid.Empty;
        public IEmbeddedObject[] EmbeddedObjects => null;
        public IUniqueIdGenerator UniqueIdGenerator => null;
        public bool CheckName(string stName) => !string.IsNullOrEmpty(stName);
        public bool CanRename => true;
        public string GetPositionText(long nPosition) => MetaObject?.Name ?? string.Empty;
        public bool AcceptsParentObject(IObject parentObject) => parentObject == null || parentObject is IDeviceObject;
        public bool AcceptsChildObject(Type childObjectType) => true;
        public int CheckRelationships(IObject parentObject, IObject[] childObjects) => 0;
        public string GetContentString(ref long nPosition, ref int nLength, bool bWord = false) => null;
    }
}
