// Stand-in for the IDE's device address (PELTELOR.ElreVia.Core.DeviceIdentification): where a device is reached.
namespace PELTELOR.ElreVia.Core.DeviceIdentification
{
    public interface IAddress
    {
    }
}
