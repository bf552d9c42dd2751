// Stand-in for the IDE's way a device object finds its device on the network (PELTELOR.ElreVia.DeviceObject).
namespace PELTELOR.ElreVia.DeviceObject
{
    public enum DeviceTrackingMode
    {
        NodeAddress,
        IP,
        SystemAddress,
        Name
    }
}
