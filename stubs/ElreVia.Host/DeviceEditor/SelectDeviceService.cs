// Stand-in for the IDE's device selection dialog (PELTELOR.ElreVia.DeviceEditor). There is no network
// scan: the user types the address (in the window), or the host program or a test names it in
// Address (in batch); the stand-in device at that address is "found". No address ends the selection
// as cancelled.
using System.Windows.Forms;
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.DeviceEditor
{
    [TypeGuid("{0b7e4d2a-91c3-4f55-a8e6-2d3c4b5a6f70}")]
    public class SelectDeviceService : ISelectDeviceService2
    {
        /// <summary>The address that the selection finds in batch; null cancels.</summary>
        public static string Address { get; set; }

        public void Invoke(IWin32Window owner, ref string targetName, ref ITargetDescription2 targetInfo, ref IDeviceIdentification deviceIdentification)
        {
            string stAddress = Core.MessageService.Interactive ? AskAddress(owner) : Address;
            targetName = null;
            targetInfo = null;
            deviceIdentification = null;
            if (string.IsNullOrEmpty(stAddress))
                return;
            StandInDevice device = StandInDevice.Get(stAddress);
            targetName = device.Name;
            targetInfo = new TargetDescription(new DeviceAddress(device.Address), string.Empty);
            deviceIdentification = new DeviceIdentification { Type = device.DeviceType, Id = device.DeviceId, Version = device.DeviceVersion };
        }

        private static string AskAddress(IWin32Window owner)
        {
            using (var form = new Form { Text = "Select device", Width = 360, Height = 120, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                var box = new TextBox { Dock = DockStyle.Top, Text = Address ?? string.Empty };
                var ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(box);
                form.Controls.Add(new Label { Text = "Device address:", Dock = DockStyle.Top });
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                return form.ShowDialog(owner) == DialogResult.OK ? box.Text.Trim() : null;
            }
        }
    }
}
