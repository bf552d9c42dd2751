using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.OnlineCommands;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.UserManagement;
using PELTELOR.ElreVia.UserManagementUI;
using Xunit;

namespace ElreVia.Tests.Part010
{
    /// <summary>The password manager in the login dialog that Online > Login of the window asks with.</summary>
    public class LoginDialogTests : Part022.ProjectTestBase
    {
        /// <summary>
        /// Private static property of the password manager UI helper; setting it to null makes the
        /// next use ask for the master password again.
        /// </summary>
        private static readonly PropertyInfo CachedMasterPassword = typeof(PasswordManagerUIHelper).GetProperty("MasterPassword", BindingFlags.Static | BindingFlags.NonPublic);

        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// Calls a private handler on the helper held in the dialog's _passwordManagerHelper field,
        /// with the given sender and empty event arguments.
        /// </summary>
        private static void Invoke(LoginDialog dialog, string method, object sender) =>
            typeof(PasswordManagerUIHelper).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<object>(dialog, "_passwordManagerHelper"), new[] { sender, EventArgs.Empty });

        public override void Dispose()
        {
            StandInDevice.Reset();
            base.Dispose();
        }

        [Fact]
        public void LoginDialogKeepsAndFillsTheDevicePassword()
        {
            StandInDevice.Reset();
            // Builds a device, a PlcLogic below it and an application App below that, which
            // ActiveApplication then picks up.
            var (rc, _, error) = RunHost("--project", PathOf("p.project"), "--add", "Device", "", "PLC", "--add", "PlcLogic", "PLC", "Plc Logic",
                "--add", "ApplicationObject", "PLC.Plc Logic", "App", "--list-objects");
            Assert.True(rc == 0, error);
            StandInDevice.Get("local").Users["admin"] = "secret";
            var store = (IPasswordManager)ComponentModel.Singleton.Resolve(typeof(IPasswordManager), true, false);
            store.Clear();
            CachedMasterPassword.SetValue(null, null);
            IOnlineApplication app = OnlineCommandBase.ActiveApplication(null);
            var login = (IStandardCommand)ComponentModel.Singleton.CreateInstance(typeof(LoginCommand));
            // Ends a session: logs the application out and disconnects the device, so the next
            // login starts with a new connection.
            Action<IOnlineApplication> logout = a => { a.Logout(); a.OnlineDevice.Disconnect(); };

            // The application is put on the device in batch first, so that the logins below ask nothing else.
            MessageService.BatchAnswer = (m, c) => PromptResult.Yes;
            app.OnlineDevice.SetCredentials("admin", "secret");
            app.Login();
            logout(app);

            Action<LoginDialog> answer = null;
            bool wrongRefused = false;
            int ticks = 0;
            EventHandler idle = (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                // After 2000 ticks any modal form still open is closed, so a stuck prompt fails
                // the test rather than hanging it.
                if (++ticks > 2000 && form != null)
                    form.Close();
                else if (form is PasswordManagerSetupDialog)
                {
                    // Both setup boxes get the same text, so the dialog accepts and Master becomes
                    // the master password.
                    Field<TextBox>(form, "_masterPasswordTextBox").Text = Field<TextBox>(form, "_confirmMasterPasswordTextBox").Text = "Master";
                    Field<Button>(form, "_okButton").PerformClick();
                }
                else if (form is PasswordManagerLoginDialog)
                {
                    // The lowercase text is typed first and OK must be disabled for it, which
                    // wrongRefused records, before the right password is typed and confirmed.
                    Field<TextBox>(form, "_textBox").Text = "master";
                    wrongRefused = !Field<Button>(form, "_okButton").Enabled;
                    Field<TextBox>(form, "_textBox").Text = "Master";
                    Field<Button>(form, "_okButton").PerformClick();
                }
                else if (form is LoginDialog dialog && answer != null)
                {
                    Action<LoginDialog> action = answer;
                    answer = null;
                    // Queued on the dialog's message loop so the action, which clicks buttons and
                    // may open further dialogs, runs outside the idle event.
                    dialog.BeginInvoke(action, dialog);
                }
            };
            Application.Idle += idle;
            MessageService.Interactive = true;
            try
            {
                // Typed credentials are kept in the password manager, whose master password is set up first.
                answer = dialog =>
                {
                    Assert.True(dialog.PasswordManagerButton.Visible);
                    dialog.UserNameTextBox.Text = "admin";
                    dialog.PasswordTextBox.Text = "secret";
                    // With no master password set yet, saving opens the setup dialog, which the
                    // idle handler answers.
                    Invoke(dialog, "OnSaveCredentialsClick", null);
                    ((Button)dialog.AcceptButton).PerformClick();
                };
                login.ExecuteBatch(login.CreateBatchArguments());
                Assert.True(app.IsLoggedIn);
                // The credentials are stored under the device's login subject and read back with
                // the master password.
                Assert.Equal("secret", store.GetPassword("Device/PLC/Login", "admin", "Master"));
                // in the window the result goes to the message view
                var messages = (PELTELOR.ElreVia.Core.Messages.IMessageStorage)ComponentModel.Singleton.Resolve(typeof(PELTELOR.ElreVia.Core.Messages.IMessageStorage), true, false);
                // The last message in the online command category reports the login.
                Assert.StartsWith("Logged in", messages.GetMessages(new OnlineCommandCategory()).Last().Text);
                logout(app);

                // The next session: the stored credentials fill the dialog once the master password is given; a wrong one can't be confirmed.
                CachedMasterPassword.SetValue(null, null);
                answer = dialog =>
                {
                    // With the cached master password cleared the dialog opens empty; choosing the
                    // stored admin entry brings up the master password prompt.
                    Assert.Equal(string.Empty, dialog.UserNameTextBox.Text + dialog.PasswordTextBox.Text);
                    // The menu item's Tag carries the user name whose stored credentials are used.
                    Invoke(dialog, "OnUseCredentialsClick", new ToolStripMenuItem { Tag = "admin" });
                };
                login.ExecuteBatch(login.CreateBatchArguments());
                Assert.True(wrongRefused);
                Assert.True(app.IsLoggedIn);
                logout(app);

                // With the master password known the dialog opens filled; cancelling it logs nothing in.
                string filled = null;
                answer = dialog =>
                {
                    filled = dialog.UserNameTextBox.Text + "/" + dialog.PasswordTextBox.Text;
                    ((Button)dialog.CancelButton).PerformClick();
                };
                // Cancelling the login dialog surfaces from the batch call as
                // CancelledByUserException.
                Assert.Throws<CancelledByUserException>(() => login.ExecuteBatch(login.CreateBatchArguments()));
                Assert.Equal("admin/secret", filled);
                Assert.False(app.IsLoggedIn);
            }
            finally
            {
                // Restores batch mode and clears the store and cached master password so later
                // tests don't see these credentials.
                MessageService.Interactive = false;
                MessageService.BatchAnswer = null;
                Application.Idle -= idle;
                store.Clear();
                CachedMasterPassword.SetValue(null, null);
                (app as IDisposable)?.Dispose();
            }
        }
    }
}
