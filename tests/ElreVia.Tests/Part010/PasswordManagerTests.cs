/*
 * Exercises the password manager UI helper on a minimal login form. It covers setting up the
 * master password when credentials are first saved, filling the form from stored credentials in a
 * new session, and listing, revealing and deleting the entry in the manager dialog. Modal dialogs
 * are answered by steps run from Application.Idle, and messages shown meanwhile are collected to
 * check the mismatch warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.UserManagement;
using PELTELOR.ElreVia.UserManagementUI;
using Xunit;

namespace ElreVia.Tests.Part010
{
    /// <summary>The password manager with the in-memory store of the host stand-in.</summary>
    [Collection("Licences")]
    public class PasswordManagerTests
    {
        /// <summary>
        /// Login subject under which the test's credentials are stored and listed.
        /// </summary>
        private const string Subject = "Device/PLC1/Login";

        /// <summary>A device login dialog that offers the password manager.</summary>
        private class LoginDialog : Form, IPasswordManagerHost
        {
            /// <summary>
            /// Implements the host with new controls that are never added to the form; the helper
            /// works on them directly.
            /// </summary>
            public string Subject => PasswordManagerTests.Subject;
            public Form Dialog => this;
            public TextBox UserNameTextBox { get; } = new TextBox();
            public TextBox PasswordTextBox { get; } = new TextBox();
            public Button PasswordManagerButton { get; } = new Button();
        }

        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// Invokes a private handler of the given helper instance with the sender and empty event
        /// arguments.
        /// </summary>
        private static void Invoke(object helper, string method, object sender) =>
            typeof(PasswordManagerUIHelper).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(helper, new[] { sender, EventArgs.Empty });

        /// <summary>Runs the action while the given steps answer the modal dialogs that come up, in turn.</summary>
        private static void WithDialogs(Action action, params Func<Form, bool>[] steps)
        {
            // step indexes the next answer to run; ticks counts idle calls for the timeout below.
            int step = 0, ticks = 0;
            EventHandler idle = (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                // After 2000 idle ticks the open modal form is closed, so a step that never
                // matches can't hang the test.
                if (++ticks > 2000 && form != null)
                    form.Close();
                else if (form != null && step < steps.Length && steps[step](form))
                    step++;
            };
            Application.Idle += idle;
            try { action(); }
            finally { Application.Idle -= idle; }
            // Fails unless every step ran, so a dialog that never appeared is caught.
            Assert.Equal(steps.Length, step);
        }

        [Fact]
        public void SetupLoginAndStoredCredentialsForALoginDialog()
        {
            var store = (IPasswordManager)ComponentModel.Singleton.Resolve(typeof(IPasswordManager), true, false);
            store.Clear();
            // Clears the cached master password so the helper starts without one.
            typeof(PasswordManagerUIHelper).GetProperty("MasterPassword", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            var errors = new List<string>();
            // Collects the text of shown messages; the mismatch warning is the only one expected.
            Action<string, string> onMessage = (c, t) => errors.Add(t);
            PELTELOR.ElreVia.Core.MessageService.MessageShown += onMessage;
            try
            {
                using (var login = new LoginDialog())
                {
                    var helper = new PasswordManagerUIHelper(login);
                    // Creating the helper makes the password manager button visible.
                    Assert.True(login.PasswordManagerButton.Visible);

                    // Saving the first credentials defines the master password; a mismatch is refused
                    // (under Mono the dialog then closes as cancelled, so saving is asked again).
                    login.UserNameTextBox.Text = "admin";
                    login.PasswordTextBox.Text = "Secret1!";
                    Func<string, Func<Form, bool>> setup = confirm => form =>
                    {
                        Field<TextBox>(form, "_masterPasswordTextBox").Text = "Master";
                        Field<TextBox>(form, "_confirmMasterPasswordTextBox").Text = confirm;
                        Field<Button>(form, "_okButton").PerformClick();
                        return true;
                    };
                    // The mismatched confirmation is refused and leaves the store's master
                    // password as it was.
                    WithDialogs(() => Invoke(helper, "OnSaveCredentialsClick", null), setup("Other"));
                    Assert.True(store.CheckMasterPassword(string.Empty));
                    // Saving again with matching texts sets Master and stores the typed
                    // credentials under Subject.
                    WithDialogs(() => Invoke(helper, "OnSaveCredentialsClick", null), setup("Master"));
                    Assert.Equal(new[] { "The passwords do not match." }, errors);
                    Assert.True(store.CheckMasterPassword("Master"));
                    Assert.Equal("Secret1!", store.GetPassword(Subject, "admin", "Master"));
                    // The lookup is case-sensitive: master gives null.
                    Assert.Null(store.GetPassword(Subject, "admin", "master"));

                    // A new session: using the stored credentials asks for the master password; a wrong one can't be confirmed.
                    typeof(PasswordManagerUIHelper).GetProperty("MasterPassword", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                    // Both boxes are emptied so the assertion below can only pass if the helper
                    // fills them.
                    login.UserNameTextBox.Text = login.PasswordTextBox.Text = string.Empty;
                    login.Show();
                    bool wrongRefused = false;
                    WithDialogs(() => Invoke(helper, "OnUseCredentialsClick", new ToolStripMenuItem { Tag = "admin" }),
                        form =>
                        {
                            Field<TextBox>(form, "_textBox").Text = "master";
                            wrongRefused = !Field<Button>(form, "_okButton").Enabled;
                            Field<TextBox>(form, "_textBox").Text = "Master";
                            Field<Button>(form, "_okButton").PerformClick();
                            return true;
                        });
                    Assert.True(wrongRefused);
                    // Using the stored credentials fills both boxes and sets the form's
                    // DialogResult to OK.
                    Assert.Equal(("admin", "Secret1!", DialogResult.OK), (login.UserNameTextBox.Text, login.PasswordTextBox.Text, login.DialogResult));
                }

                // The password manager dialog lists the entry with its password hidden until revealed.
                using (var dialog = new PasswordManagerDialog())
                {
                    // Initializing with the master password lets the dialog read the stored
                    // entries.
                    dialog.Initialize("Master");
                    dialog.Show();
                    var entry = (PELTELOR.ElreVia.Controls.Controls.ITreeTableNode)dialog.View.Model.Sentinel.GetChild(0);
                    // The entry shows its subject and user, with the password masked.
                    Assert.Equal(new object[] { Subject, "admin", "**********" }, new[] { entry.GetValue(0), entry.GetValue(1), entry.GetValue(2) });
                    dialog.View.GetViewNode(entry).Selected = true;
                    // Reveal shows the password of the selected entry in the third column.
                    dialog.Reveal();
                    Assert.Equal("Secret1!", entry.GetValue(2));
                    // Delete removes the selected entry, leaving the list empty.
                    dialog.Delete();
                    Assert.Equal(0, dialog.View.Model.Sentinel.ChildCount);
                }
            }
            finally
            {
                PELTELOR.ElreVia.Core.MessageService.MessageShown -= onMessage;
                // Clearing the store lets later tests start with no stored credentials.
                store.Clear();
            }
        }
    }
}
