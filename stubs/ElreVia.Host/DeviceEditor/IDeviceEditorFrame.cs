// Stand-in for the IDE's frame of the device editor (PELTELOR.ElreVia.DeviceEditor): the editor view
// of a device object; declaration only.
namespace PELTELOR.ElreVia.DeviceEditor
{
    public interface IDeviceEditorFrame
    {
    }
}
