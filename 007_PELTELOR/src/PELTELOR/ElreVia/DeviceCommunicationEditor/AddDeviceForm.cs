/*
 * A small form with a drop-down of tracking modes, a text box and an OK button. Callers set and
 * read TrackingMode and Address, and the other properties derive their values from Address.
 */
using System;
using System.Net;
using System.Windows.Forms;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// Asks how a device is found: by IP address and port, by system or node address, or by name.
    /// </summary>
    internal class AddDeviceForm : Form
    {
        private readonly ComboBox _cbMode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly TextBox _tbAddress = new TextBox { Dock = DockStyle.Top };
        private readonly Button _okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };

        internal AddDeviceForm()
        {
            // Every DeviceTrackingMode value is offered, and IP is preselected.
            foreach (DeviceTrackingMode mode in Enum.GetValues(typeof(DeviceTrackingMode)))
                _cbMode.Items.Add(mode);
            _cbMode.SelectedItem = DeviceTrackingMode.IP;
            // Docked controls are laid out from the last one added, so adding the combo box last
            // puts it above the text box, with the button at the bottom.
            Controls.Add(_okButton);
            Controls.Add(_tbAddress);
            Controls.Add(_cbMode);
            AcceptButton = _okButton;
        }

        internal DeviceTrackingMode TrackingMode
        {
            get { return (DeviceTrackingMode)_cbMode.SelectedItem; }
            set { _cbMode.SelectedItem = value; }
        }

        /// <summary>The text entered: "ip:port", a system or node address, or a device name.</summary>
        internal string Address
        {
            get { return _tbAddress.Text.Trim(); }
            set { _tbAddress.Text = value; }
        }

        internal IPAddress IpAddress
        {
            // Parses the text before the first colon. IPAddress.Parse throws FormatException when
            // that part is not an IP address.
            get { return IPAddress.Parse(Address.Split(':')[0]); }
        }

        internal int PortNumber
        {
            // The text after the first colon is the port, so "host:1217" gives 1217, and without a
            // colon the port is 11740. int.Parse throws when that part is not a number, and any
            // further colon-separated part is ignored.
            get { return Address.Contains(":") ? int.Parse(Address.Split(':')[1]) : 11740; }
        }

        /// <summary>
        /// SystemAddress and DeviceName both return Address unchanged; the selected mode decides
        /// which reading applies.
        /// </summary>
        internal string SystemAddress
        {
            get { return Address; }
        }

        internal string DeviceName
        {
            get { return Address; }
        }
    }
}
