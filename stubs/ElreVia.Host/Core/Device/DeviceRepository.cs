// Stand-in for the IDE's device repository (PELTELOR.ElreVia.Core.Device). No device descriptions
// are installed; it only makes identifications.
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Device
{
    [TypeGuid("{5f0e2c84-7b19-4d3a-a6e5-3c8d1b2f4e70}")]
    public class DeviceRepository : IDeviceRepository
    {
        public IDeviceIdentification CreateDeviceIdentification(int nType, string stId, string stVersion)
            => new DeviceIdentification { Type = nType, Id = stId, Version = stVersion };

        public IDeviceDescription[] GetAllDevices() => new IDeviceDescription[0];
    }
}
