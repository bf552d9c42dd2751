// Stand-in for the IDE's device description (PELTELOR.ElreVia.Core.Device); declaration only.
namespace PELTELOR.ElreVia.Core.Device
{
    public interface IDeviceDescription
    {
        IDeviceIdentification DeviceIdentification { get; }
        bool AllowTopLevel { get; }
        bool HideInCatalogue { get; }
    }
}
