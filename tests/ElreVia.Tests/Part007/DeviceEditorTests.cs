using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.DeviceCommunicationEditor;
using PELTELOR.ElreVia.DeviceEditor;
using PELTELOR.ElreVia.DeviceObject;
using Xunit;

namespace ElreVia.Tests.Part007
{
    /// <summary>The backup and restore page in the device's editor, opened as the project tree's double-click does.</summary>
    public class DeviceEditorTests : Part022.ProjectTestBase
    {
        public override void Dispose()
        {
            StandInDevice.Reset();
            base.Dispose();
        }

        /// <summary>The editor of the device "PLC" of a new project, opened as the project tree's double-click does.</summary>
        private StandInDeviceEditorView OpenEditor()
        {
            StandInDevice.Reset();
            // Runs the host on the project file, adds a Device object named PLC and lists the
            // objects; a non-zero return code fails the test with the host's error output as the
            // message.
            var (rc, _, error) = RunHost("--project", PathOf("p.project"), "--add", "Device", "", "PLC", "--list-objects");
            Assert.True(rc == 0, error);
            IProject project = Engine.Instance.Projects.PrimaryProject;
            // Resolves the PLC object's stub through the project handle and opens it through the
            // frame; IsType fails the test if any other view type comes back, and otherwise
            // returns the cast view.
            return Assert.IsType<StandInDeviceEditorView>(Engine.Instance.Frame.OpenEditorView(ObjectMgr.GetMetaObjectStub(project.Handle, Find(project, "PLC")), Guid.Empty, null));
        }

        /// <summary>The page of the tab, brought to the front.</summary>
        private static T Page<T>(StandInDeviceEditorView view, string stTab)
        {
            // Single throws when no tab, or more than one, carries the caption, so a renamed tab
            // fails here rather than at a later assertion.
            view.Tabs.SelectedTab = view.Tabs.TabPages.Cast<TabPage>().Single(t => t.Text == stTab);
            // The page control is taken to be the first child of the tab page; casting through
            // object lets T be any type.
            return (T)(object)view.Tabs.SelectedTab.Controls[0];
        }

        [Fact]
        public void DeviceEditorShowsTheBackupPageWhichBacksUpAndRestores()
        {
            var view = OpenEditor();
            StandInDevice device = StandInDevice.Get("local");
            device.Files["$PlcLogic$/App/App.app"] = Encoding.ASCII.GetBytes("code");
            try
            {
                // Exactly one backup service must be among the view's pages, and its control must
                // be the very instance hosted in the BackupAndRestore tab.
                var service = Assert.Single(view.Pages.OfType<BackupAndRestoreService>());
                var page = (BackupAndRestoreControl)service.Control;
                Assert.Same(page, view.Tabs.TabPages.Cast<System.Windows.Forms.TabPage>().Single(t => t.Text == "BackupAndRestore").Controls[0]);
                Assert.True(page.Backup(PathOf("plc.tbf")));
                // Empties the device between backup and restore, so the final assertion can only
                // pass if the file came back from plc.tbf.
                device.Files.Clear();
                Assert.True(page.Restore(PathOf("plc.tbf")));
                Assert.Equal("code", Encoding.ASCII.GetString(device.Files["$PlcLogic$/App/App.app"]));
            }
            finally
            {
                // Releases the editor's controls even when an assertion above failed.
                view.Control.Dispose();
            }
        }
    
        [Fact]
        public void CommunicationPageKeepsTheFavouriteDevicesAcrossRuns()
        {
            // Points option storage at a file in the test folder and saves an empty favourite
            // list, so the test starts with no favourites.
            OptionStorage.File = PathOf("options.xml");
            DeviceCommunicationHelper.SaveFavorites(new List<FavoriteData>(), false);
            var view = OpenEditor();
            // Holds the next action for the favourites dialog; the idle handler takes it once and
            // sets it back to null, so each ManageFavorites call runs one action.
            Action<SimpleComFavoritesDialog> answer = null;
            var shown = new List<string>();
            // Calls a private click handler of the dialog by reflection, with the dialog as sender
            // and empty event arguments.
            Action<SimpleComFavoritesDialog, string> click = (dialog, stHandler) =>
                typeof(SimpleComFavoritesDialog).GetMethod(stHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { dialog, EventArgs.Empty });
            EventHandler idle = (s, e) =>
            {
                // Takes the last visible modal form in OpenForms, which is the most recently shown
                // one, so the add-device form wins over the favourites dialog beneath it.
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (form is AddDeviceForm add)
                {
                    // Fills the add-device form with IP tracking and an address and closes it with
                    // OK; this is the favourite later found in the option file.
                    add.TrackingMode = DeviceTrackingMode.IP;
                    add.Address = "192.168.0.5:1217";
                    add.DialogResult = DialogResult.OK;
                }
                else if (form is SimpleComFavoritesDialog dialog && answer != null)
                {
                    Action<SimpleComFavoritesDialog> action = answer;
                    answer = null;
                    // BeginInvoke queues the action on the dialog's message loop instead of
                    // running it inside the idle event, so handlers that open further forms or
                    // close the dialog run from an ordinary message.
                    dialog.BeginInvoke(action, dialog);
                }
            };
            Application.Idle += idle;
            try
            {
                var page = Page<CommunicationPage>(view, "Communication");
                Assert.Contains(page.Controls.OfType<TextBox>(), box => box.Text == "local");
                answer = dialog =>
                {
                    click(dialog, "_btnAdd_Click");
                    click(dialog, "_okButton_Click");
                };
                // Blocks until the dialog closes: the add click opens the add-device form, which
                // the idle handler answers, then the OK click saves the list.
                page.ManageFavorites();
                // Reads through a new OptionStorage, so the check sees what went to the file; the
                // one saved string must contain the added address.
                string[] saved = (string[])new OptionStorage().GetRootKey(OptionRoot.User).OpenSubKey("DeviceCommunicationEditor")["FavoriteDevices"];
                Assert.Contains("192.168.0.5:1217", Assert.Single(saved));

                // Opened again, the dialog lists the kept favourite; removing it is kept as well.
                answer = dialog =>
                {
                    // Records the identifiers the reopened dialog lists before the delete click
                    // removes the selected row.
                    shown.AddRange(dialog.GetFavorites().Select(f => f.Identifier));
                    click(dialog, "_btnDelete_Click");
                    click(dialog, "_okButton_Click");
                };
                page.ManageFavorites();
                Assert.Equal(new[] { "192.168.0.5:1217" }, shown);
                // After the delete is saved, the stored value is an empty array; a missing value
                // would make the cast or Assert.Empty fail.
                Assert.Empty((string[])new OptionStorage().GetRootKey(OptionRoot.User).OpenSubKey("DeviceCommunicationEditor")["FavoriteDevices"]);
            }
            finally
            {
                // Unhooks the idle handler and clears the option file path so later tests don't
                // write to this file.
                Application.Idle -= idle;
                OptionStorage.File = null;
                view.Control.Dispose();
            }
        }

        [Fact]
        public void UsersAndRightsPageShowsTheGroupsRightsAndPrintsThem()
        {
            var view = OpenEditor();
            // The editor's control is put into a visible form before the page is picked; the print
            // step below reads the frame's ActiveView.
            var window = new Form();
            try
            {
                window.Controls.Add(view.Control);
                window.Show();
                var page = Page<UsersAndRightsPage>(view, "Users and rights");
                // Reads row n of the rights table as its label text plus the values of columns 1
                // to 4; a row whose first cell is null gives null.
                Func<int, object[]> row = n => ((ITreeTableNode)page.Rights.Model.Sentinel.GetChild(n)).GetValue(0) is object label
                    ? Enumerable.Range(0, 5).Select(c => c == 0 ? label.ToString() : page.Rights.Model.Sentinel.GetChild(n).GetValue(c)).ToArray() : null;
                Assert.Equal(new object[] { "Administrator", State.Granted, State.Granted, State.Granted, State.Granted }, row(0));
                Assert.Equal(new object[] { "Everyone", State.Cleared, State.Cleared, State.Granted, State.Cleared }, row(1));
                // Selecting row 1 of the object tree, PlcLogic below Device as the printout shows,
                // turns Everyone's third column from Granted to GrantedImplicitly, since that
                // object takes the right from its parent.
                page.Objects.GetNodeAtRow(1).Selected = true;
                Assert.Equal(new object[] { "Everyone", State.Cleared, State.Cleared, State.GrantedImplicitly, State.Cleared }, row(1));

                // File > Print prints the view in front: the rights of the device's groups.
                var printable = Assert.IsAssignableFrom<IPrintable>(Engine.Instance.Frame.ActiveView);
                IPrintPainter painter = printable.CreatePrintPainter(0, 0);
                // The painter keeps its laid-out text in a private StringReader field; reading it
                // to the end gives the whole printout.
                string text = ((StringReader)painter.GetType().GetField("_reader", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(painter)).ReadToEnd();
                Assert.StartsWith(string.Join(Environment.NewLine, "*View", "     Device", "+++          Group Administrator", "+++          Group Everyone", "          PlcLogic"), text);
                // Writing the pages into the print folder must yield a single page for this small
                // matrix.
                Assert.Single(PrintHelper.WritePages(printable.CreatePrintPainter(0, 0), PathOf("print")));
            }
            finally
            {
                // Disposing the window also disposes the hosted editor control.
                window.Dispose();
            }
        }
    }
}
