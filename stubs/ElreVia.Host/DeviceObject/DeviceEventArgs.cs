// Stand-in for the IDE's event data of a device event (PELTELOR.ElreVia.DeviceObject).
using System;

namespace PELTELOR.ElreVia.DeviceObject
{
    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs(int nProjectHandle, Guid objectGuid)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
    }

    public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);
}
