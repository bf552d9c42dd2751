// Stand-in for the IDE's communication address of a device (PELTELOR.ElreVia.Core.Online); addresses
// are compared with Equals.
namespace PELTELOR.ElreVia.Core.Online
{
    public interface IDeviceAddress : DeviceIdentification.IAddress
    {
    }
}
