// Stand-in for the IDE's device repository (PELTELOR.ElreVia.Core.Device): the installed device
// descriptions; declaration only.
namespace PELTELOR.ElreVia.Core.Device
{
    public interface IDeviceRepository
    {
        IDeviceIdentification CreateDeviceIdentification(int nType, string stId, string stVersion);
        IDeviceDescription[] GetAllDevices();
    }
}
