// Stand-in for the IDE's login dialog of the online UI (PELTELOR.ElreVia.OnlineUI): asks for the user
// and password of a device before the login. Its "..." button offers the password manager: the
// dialog hosts part 010's PasswordManagerUIHelper (found by name, as the IDE finds the parts), which
// fills the boxes from the stored credentials and keeps them.
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.UserManagement;

namespace PELTELOR.ElreVia.OnlineUI
{
    public class LoginDialog : Form, IPasswordManagerHost
    {
        private readonly object _passwordManagerHelper;

        public LoginDialog(string stDeviceName)
        {
            Subject = "Device/" + stDeviceName + "/Login";
            Text = "Login to " + stDeviceName;
            Width = 360;
            Height = 170;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            PasswordTextBox.UseSystemPasswordChar = true;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.AddRange(new Control[] { cancel, ok, PasswordManagerButton });
            Controls.Add(PasswordTextBox);
            Controls.Add(new Label { Text = "Password:", Dock = DockStyle.Top });
            Controls.Add(UserNameTextBox);
            Controls.Add(new Label { Text = "User name:", Dock = DockStyle.Top });
            Controls.Add(buttons);
            PasswordTextBox.Dock = UserNameTextBox.Dock = DockStyle.Top;
            AcceptButton = ok;
            CancelButton = cancel;
            Type helper = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("PELTELOR.ElreVia.UserManagementUI.PasswordManagerUIHelper")).FirstOrDefault(t => t != null);
            PasswordManagerButton.Visible = false;
            if (helper != null)
                _passwordManagerHelper = Activator.CreateInstance(helper, this);
        }

        public string Subject { get; }

        public Form Dialog => this;

        public TextBox UserNameTextBox { get; } = new TextBox();

        public TextBox PasswordTextBox { get; } = new TextBox();

        public Button PasswordManagerButton { get; } = new Button { Text = "..." };

        /// <summary>Sets the user and password for the device's next login from the dialog;
        /// CancelledByUserException when the user cancels.</summary>
        public static void Ask(IOnlineDevice device)
        {
            var om = (IObjectManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, false);
            string stName = om.GetMetaObjectStub(Engine.Instance.Projects.PrimaryProject.Handle, device.DeviceObjectGuid).Name;
            using (var dialog = new LoginDialog(stName))
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    throw new CancelledByUserException();
                device.SetCredentials(dialog.UserNameTextBox.Text, dialog.PasswordTextBox.Text);
            }
        }
    }
}
