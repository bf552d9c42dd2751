// Stand-in for the IDE's property of a device's meta object that holds the device identification.
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.DeviceObject
{
    public interface IDeviceProperty : IObjectProperty
    {
        IDeviceIdentification DeviceIdentification { get; }
    }
}
