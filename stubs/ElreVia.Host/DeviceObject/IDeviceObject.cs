// Stand-in for the IDE's device object interface (PELTELOR.ElreVia.DeviceObject); declaration only.
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.DeviceObject
{
    public interface IDeviceObject : IObject
    {
        PELTELOR.ElreVia.Core.Device.IDeviceIdentification DeviceIdentification { get; }
        IDeviceInfo DeviceInfo { get; }
        /// <summary>The address the gateway reaches the device at (the stand-in devices are found by it).</summary>
        string CommunicationAddress { get; }
    }
}
