// Stand-in for the IDE's device object, versions 4 and 5 (PELTELOR.ElreVia.DeviceObject): the
// simulation mode and the identification of the real device while simulating.
using PELTELOR.ElreVia.Core.Device;

namespace PELTELOR.ElreVia.DeviceObject
{
    public interface IDeviceObject4 : IDeviceObject
    {
        bool SimulationMode { get; set; }
    }

    public interface IDeviceObject5 : IDeviceObject4
    {
        IDeviceIdentification DeviceIdentificationNoSimulation { get; }
    }
}
