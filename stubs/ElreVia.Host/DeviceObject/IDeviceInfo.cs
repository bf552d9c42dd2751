// Stand-in for the IDE's description of a device (name, vendor) (PELTELOR.ElreVia.DeviceObject);
// declaration only.
namespace PELTELOR.ElreVia.DeviceObject
{
    public interface IDeviceInfo
    {
        string Name { get; }
    }
}
