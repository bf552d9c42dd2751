// Stand-in for the IDE's filter of the device catalogue (PELTELOR.ElreVia.Core.Device); declaration only.
namespace PELTELOR.ElreVia.Core.Device
{
    public interface IDeviceCatalogueFilter
    {
        bool Match(IDeviceDescription deviceDescription);
    }
}
