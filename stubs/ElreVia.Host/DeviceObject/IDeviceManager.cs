// Stand-in for the IDE's device manager (PELTELOR.ElreVia.DeviceObject): device events and the PLC
// device of an application.
using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.DeviceObject
{
    public interface IDeviceManager
    {
        event DeviceEventHandler DeviceUpdated;
        /// <summary>The device (an IDeviceObject) above the object, or null.</summary>
        IMetaObjectStub GetPlcDevice(int nProjectHandle, Guid objectGuid);
    }

    public interface IDeviceManager10 : IDeviceManager
    {
    }
}
