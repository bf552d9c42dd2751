/*
 * Creates the security screen through its view factory, then adds a user and edits that user
 * through the user configuration dialog. An Application.Idle handler drives each modal dialog: it
 * fills the fields, records whether OK is enabled and clicks OK. The recorded states show that OK
 * stays disabled for the first two passwords and becomes enabled once a password the policy
 * accepts is typed. Private dialog fields are reached by reflection through Field.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.SecurityManager.UI;
using Xunit;

namespace ElreVia.Tests.Part026
{
    /// <summary>The security screen and the user dialog with the stand-in password policy.</summary>
    [Collection("Licences")]
    public class SecurityScreenTests
    {
        /// <summary>
        /// Reads a private instance field by name; a renamed field makes GetField return null and
        /// the call throw.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        [Fact]
        public void AddAndEditAUserWhileThePolicyKeepsOkDisabled()
        {
            // The component model looks the factory type up by its GUID and creates an instance of
            // it.
            var factory = (IViewFactory)ComponentModel.Singleton.CreateInstance(ComponentModel.Singleton.FindType(new Guid("{EFAFC78B-53E0-4528-9B19-3838D7D427CC}")));
            Assert.Equal("Security Screen", factory.Name);
            var screen = (SecurityScreen)factory.Create();
            var window = new Form();
            window.Controls.Add(screen.Control);
            window.Show();
            var okStates = new System.Collections.Generic.List<bool>();
            int step = 0, ticks = 0;
            EventHandler idle = (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<UserConfigurationDialog>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                // After 20 idle calls, or once both steps are done, any visible dialog is closed
                // so a stuck dialog cannot hang the test.
                if (++ticks > 20 || step > 1)
                {
                    dialog.Close();
                    return;
                }
                var ok = Field<Button>(dialog, "_okButton");
                // Step 0 is the add dialog: OK is recorded as disabled when empty, with the short
                // password and with the spaced password, and as enabled with the last one.
                if (step == 0)
                {
                    okStates.Add(ok.Enabled);
                    Field<TextBox>(dialog, "_nameTextBox").Text = "anna";
                    Field<ComboBox>(dialog, "_comboGroup").SelectedItem = "Developer";
                    Field<TextBox>(dialog, "_passwordTextBox").Text = "short";
                    Field<TextBox>(dialog, "_confirmPasswordTextBox").Text = "short";
                    okStates.Add(ok.Enabled);
                    Field<TextBox>(dialog, "_passwordTextBox").Text = "Annas password";
                    Field<TextBox>(dialog, "_confirmPasswordTextBox").Text = "Annas password";
                    okStates.Add(ok.Enabled);
                    Field<TextBox>(dialog, "_passwordTextBox").Text = "LongEnough1";
                    Field<TextBox>(dialog, "_confirmPasswordTextBox").Text = "LongEnough1";
                    okStates.Add(ok.Enabled);
                    ok.PerformClick();
                }
                else
                {
                    // Step 1 is the edit dialog, where the name is read-only. Unchecking
                    // keep-password lets a new password be typed, which enables OK.
                    okStates.Add(Field<TextBox>(dialog, "_nameTextBox").ReadOnly);
                    Field<CheckBox>(dialog, "_cbKeepPassword").Checked = false;
                    Field<TextBox>(dialog, "_passwordTextBox").Text = "NewPassword2";
                    Field<TextBox>(dialog, "_confirmPasswordTextBox").Text = "NewPassword2";
                    okStates.Add(ok.Enabled);
                    ok.PerformClick();
                }
                step++;
            };
            Application.Idle += idle;
            try
            {
                // AddUser and EditUser each block while their dialog runs modally, and the idle
                // handler drives each dialog to its close.
                screen.AddUser();
                screen.UserList.Items[0].Selected = true;
                screen.EditUser();
            }
            finally
            {
                Application.Idle -= idle;
                window.Close();
            }
            // The first four values come from the add dialog and the last two from the edit
            // dialog.
            Assert.Equal(new[] { false, false, false, true, true, true }, okStates);
            var user = Assert.Single(screen.Users);
            Assert.Equal(("anna", "Developer", "NewPassword2"), (user.Name, user.Group, user.Password));
            // The list row shows only the name and the group; the password is not displayed.
            Assert.Equal(new[] { "anna", "Developer" }, screen.UserList.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text));
        }
    }
}
