// Stand-in for the IDE's device identification (PELTELOR.ElreVia.Core.Device); declaration only.
namespace PELTELOR.ElreVia.Core.Device
{
    public interface IDeviceIdentification
    {
        int Type { get; }
        string Id { get; }
        string Version { get; }
    }
}
