// Stand-in for the IDE's device manager: finds the device above an object; DeviceUpdated is raised
// only when a caller (a test) calls RaiseDeviceUpdated.
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.DeviceObject
{
    [TypeGuid("{8df9b14b-919b-4c8c-b4c6-d5c57127abce}")]
    public class DeviceManager : IDeviceManager10
    {
        public event DeviceEventHandler DeviceUpdated;

        public IMetaObjectStub GetPlcDevice(int nProjectHandle, Guid objectGuid)
        {
            var objectMgr = (IObjectManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, false);
            for (Guid guid = objectGuid; guid != Guid.Empty; )
            {
                IMetaObjectStub mos = objectMgr.GetMetaObjectStub(nProjectHandle, guid);
                if (mos == null)
                    return null;
                if (typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType))
                    return mos;
                guid = mos.ParentObjectGuid;
            }
            return null;
        }

        public void RaiseDeviceUpdated(int nProjectHandle, Guid deviceGuid) => DeviceUpdated?.Invoke(this, new DeviceEventArgs(nProjectHandle, deviceGuid));
    }
}
