// Stand-in for the IDE's device object, version 15 (PELTELOR.ElreVia.DeviceObject); declaration only.
namespace PELTELOR.ElreVia.DeviceObject
{
    public interface IDeviceObject15 : IDeviceObject5
    {
        bool AllowSymbolicVarAccessInSyncWithIecCycle { get; }
    }
}
