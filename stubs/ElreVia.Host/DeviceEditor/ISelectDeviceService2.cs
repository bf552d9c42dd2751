// Stand-in for the IDE's device selection (PELTELOR.ElreVia.DeviceEditor): lets the user pick a device
// in the network; all three answers null when the user cancels.
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.DeviceEditor
{
    public interface ISelectDeviceService2
    {
        void Invoke(IWin32Window owner, ref string targetName, ref ITargetDescription2 targetInfo, ref IDeviceIdentification deviceIdentification);
    }
}
