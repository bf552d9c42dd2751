/*
 * Tests the licence manager's user interface and providers: the status-bar field that reports the
 * nearest licence expiry, the command that opens the selection wizard and then the manager dialog,
 * the update wizard's activation, request and install pages, the borrow dialog, and the provider
 * that lists licences required by plug-ins. Private fields, methods and the internal static expiry
 * controller are reached by reflection. The controller's cached licence list and its provider are
 * replaced during a test and put back in finally blocks. Errors are collected from the static
 * MessageService.MessageShown event, which is subscribed in the constructor and removed in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LicenseManager;
using PELTELOR.ElreVia.CodeMeter;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.LicenseManagement;
using Xunit;
using ILicenseInfo = PELTELOR.ElreVia.LicenseManagement.ILicenseInfo;
using LicenseState = PELTELOR.ElreVia.LicenseManagement.LicenseState;

namespace ElreVia.Tests.Part021
{
    /// <summary>
    /// Parallel runs are turned off for this collection because the tests change static state (the
    /// controller's licence cache and provider, and the global message event), and interleaved
    /// tests would see each other's values.
    /// </summary>
    [CollectionDefinition("Licences", DisableParallelization = true)]
    public class LicencesCollection
    {
    }

    /// <summary>The licence manager with the refusing dongle and licence-server stand-ins.</summary>
    [Collection("Licences")]
    public class LicenseManagerTests : IDisposable
    {
        /// <summary>
        /// Holds the texts of error messages shown on the constructing thread, in the order they
        /// appeared; xUnit builds a new instance for each test, so each test starts with an empty
        /// list and can assert exact contents.
        /// </summary>
        private readonly List<string> _errors = new List<string>();
        /// <summary>
        /// Messages raised on any other thread are ignored, so work running in the background
        /// cannot add to a test's error list.
        /// </summary>
        private readonly int _thread = Thread.CurrentThread.ManagedThreadId;

        public LicenseManagerTests()
        {
            // The subscription is removed again in Dispose; otherwise the static event would keep
            // finished test instances alive and keep adding to their lists.
            MessageService.MessageShown += OnMessage;
        }

        public void Dispose()
        {
            MessageService.MessageShown -= OnMessage;
        }

        /// <summary>
        /// Only the caption "Error" raised on the capturing thread is recorded; messages with any
        /// other caption are dropped.
        /// </summary>
        private void OnMessage(string caption, string text)
        {
            if (caption == "Error" && Thread.CurrentThread.ManagedThreadId == _thread)
                _errors.Add(text);
        }

        /// <summary>
        /// Reads a non-public instance field by name. GetField searches only the runtime type, so a
        /// private field declared on a base class is not found. A wrong or renamed field name makes
        /// GetField return null, and the GetValue call then throws.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// Builds the component the way the application does, by looking up its type GUID in the
        /// component model, so a test also checks that the type is registered under that GUID.
        /// </summary>
        private static object Create(string typeGuid) => ComponentModel.Singleton.CreateInstance(ComponentModel.Singleton.FindType(new Guid(typeGuid)));

        /// <summary>A dongle as the wrapper would describe it; the stand-in runtime does not have it.</summary>
        private static WorkstationLicenseContainer AbsentDongle() =>
            new WorkstationLicenseContainer(new CodeMeterDongleInfo { ID = "1", SerialNumber = "3-1234567", DisplayName = "3-1234567", IsHardDongle = true, FirmCodes = new uint[] { 6000437u } });

        [Fact]
        public void StatusFieldStaysHiddenAndDoubleClickOpensTheLicenseManager()
        {
            // The controller's cache has not been filled at this point, so the field has no
            // licences to report.
            var field = (LicenseExpirationStatusField)Create("{10CFA8C1-A9B0-4946-9D71-11F8AA901D29}");
            Assert.False(field.Visible);
            // A second read checks that reading Visible does not switch the field on.
            Assert.False(field.Visible);
            Assert.IsType<LicenseManagerCommand>(field.DoubleClickCommand);
            // Double-clicking the field runs the licence manager command, whose batch form is
            // "license manager".
            Assert.Equal(new[] { "license", "manager" }, field.DoubleClickCommand.BatchCommand);
        }

        /// <summary>
        /// Expected colour for the nearest expiry: an already expired licence (-1 days) gives Red,
        /// 5 days gives Yellow, 10 days gives LightSalmon and 20 days gives Transparent. In every
        /// case the field is visible and B, at 40 days, is not named.
        /// </summary>
        [Theory]
        [InlineData(-1, "Red")]
        [InlineData(5, "Yellow")]
        [InlineData(10, "LightSalmon")]
        [InlineData(20, "Transparent")]
        public void StatusFieldColourFollowsTheNearestExpiry(int days, string colour)
        {
            // The controller type is internal, so its static _licenses cache is found by name and
            // written directly; the field then shows these licences without asking any provider.
            FieldInfo licenses = typeof(LicenseExpirationStatusField).Assembly.GetType("LicenseManager.LicenseExpirationController")
                .GetField("_licenses", BindingFlags.Static | BindingFlags.NonPublic);
            var expiring = new LicenseInfoWrapper(new CodeMeterLicenseInfo { Name = "A", ExpirationTime = DateTime.Now.AddDays(days) });
            // B is later than A in every case, so it must never appear in the tooltip.
            var later = new LicenseInfoWrapper(new CodeMeterLicenseInfo { Name = "B", ExpirationTime = DateTime.Now.AddDays(40) });
            // C uses DateTime.MinValue and must not count as expired. If it did, the text at 5
            // days would read "has expired" instead of "expires soon".
            var never = new LicenseInfoWrapper(new CodeMeterLicenseInfo { Name = "C", ExpirationTime = DateTime.MinValue });
            licenses.SetValue(null, new ILicenseInfo[] { expiring, later, never });
            try
            {
                // The field is created after the cache is filled, so it sees the three licences
                // rather than the empty state from the first test.
                var field = new LicenseExpirationStatusField();
                Assert.True(field.Visible);
                Assert.Equal(Color.FromName(colour), field.BackColor);
                // Even at 20 days the text reads "expires soon"; only the colour changes, to
                // Transparent.
                Assert.Equal(days < 0 ? "A licence has expired" : "A licence expires soon", field.Text);
                Assert.StartsWith(days < 0 ? "This licence has expired:" : "This licence expires soon:", field.ToolTipText);
                Assert.DoesNotContain("B,", field.ToolTipText);
            }
            finally
            {
                // The cache is cleared even when an assertion fails, so later tests start with
                // nothing loaded.
                licenses.SetValue(null, null);
            }
        }

        /// <summary>Has one licence that expires in five days; its containers are listed once Loaded is set.</summary>
        private sealed class ExpiringLicenceProvider : ILicenseProvider
        {
            /// <summary>
            /// Until the test calls Set, GetAllContainer blocks, which keeps the licence load
            /// running while the window is opened.
            /// </summary>
            public readonly ManualResetEventSlim Loaded = new ManualResetEventSlim();
            public bool AcceptsTarget(ILicenseContext context) => true;

            public IEnumerable<ILicenseContainer> GetAllContainer(ILicenseContext context)
            {
                // The wait gives up after ten seconds and the container is returned anyway, so a
                // missing Set slows the test down but cannot hang it.
                Loaded.Wait(10000);
                return new ILicenseContainer[] { AbsentDongle() };
            }

            /// <summary>
            /// Each container reports one licence expiring in five days, which the colour theory
            /// maps to Yellow.
            /// </summary>
            public IEnumerable<ILicenseInfo> GetAllLicenses(ILicenseContext context, ILicenseContainer container)
                => new ILicenseInfo[] { new LicenseInfoWrapper(new CodeMeterLicenseInfo { Name = "A", ExpirationTime = DateTime.Now.AddDays(5) }) };
        }

        [Fact]
        public void MainWindowShowsTheStatusFieldOnceTheLicencesAreLoadedInTheBackground()
        {
            Type controller = typeof(LicenseExpirationStatusField).Assembly.GetType("LicenseManager.LicenseExpirationController");
            FieldInfo licenses = controller.GetField("_licenses", BindingFlags.Static | BindingFlags.NonPublic);
            // Provider is a private static property; its current value is saved here and restored
            // in finally so other tests get their usual source of licences.
            PropertyInfo provider = controller.GetProperty("Provider", BindingFlags.Static | BindingFlags.NonPublic);
            object saved = provider.GetValue(null);
            var expiring = new ExpiringLicenceProvider();
            // With the cache cleared, the window has to load the licences through the replaced
            // provider.
            licenses.SetValue(null, null);
            provider.SetValue(null, expiring);
            try
            {
                using (PELTELOR.ElreVia.HostProgram.MainWindow window = Host.MainWindows.Show())
                {
                    // the window read the field while the load was still running
                    expiring.Loaded.Set();
                    // Finds the label by its text, and only once it is Available; this returns
                    // null until the load has finished and the status bar has been updated.
                    Func<ToolStripStatusLabel> label = () => window.StatusBar.Items.OfType<ToolStripStatusLabel>().FirstOrDefault(l => l.Available && l.Text == "A licence expires soon");
                    var watch = System.Diagnostics.Stopwatch.StartNew();
                    // Polls for up to five seconds and pumps messages with DoEvents, so updates
                    // posted to the UI thread can run while the test waits on that same thread.
                    while (label() == null && watch.ElapsedMilliseconds < 5000)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    // With ?., a label that never appears gives a null and a failed equality check
                    // instead of an exception; five days means Yellow.
                    Assert.Equal(Color.Yellow, label()?.BackColor);
                }
            }
            finally
            {
                // Set is called again here so a loader still blocked in GetAllContainer is
                // released even if the test failed before the first Set.
                expiring.Loaded.Set();
                provider.SetValue(null, saved);
                licenses.SetValue(null, null);
            }
        }

        [Fact]
        public void CommandOpensWizardThenManagerWithNoContainers()
        {
            // Records, in order, each form that was handled, followed by the number of containers
            // the manager listed.
            var forms = new List<string>();
            int ticks = 0;
            // ExecuteBatch blocks inside the dialogs' message loops, so this Idle handler drives
            // them: on each idle tick it looks at the last visible open form and handles each form
            // kind only once.
            EventHandler idle = (s, e) =>
            {
                // After 500 idle ticks every open form is closed, so a stuck dialog ends the run
                // and the assertion on the form list fails instead of hanging.
                if (++ticks > 500)
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close();
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (form is LicenseManagerSelectionWizardDialog wizard && !forms.Contains("wizard"))
                {
                    forms.Add("wizard");
                    // Selects the workstation option and then the dongle option, matching the
                    // Workstation/Dongle context used elsewhere, and then moves through two wizard
                    // pages.
                    Field<RadioButton>(wizard, "_rbWorkstation").Checked = true;
                    Field<RadioButton>(wizard, "_rbDongle").Checked = true;
                    wizard.Wizard.PerformNext();
                    wizard.Wizard.PerformNext();
                }
                else if (form is LicenseManagerDialog dialog && !forms.Contains("manager") && ticks > 20)
                {
                    forms.Add("manager");
                    var view = Field<TreeTableView>(dialog, "_licensesView");
                    // Stored as a string in the same list, so a single equality check covers both
                    // the order of the forms and the container count.
                    forms.Add("containers:" + view.Model.Sentinel.ChildCount);
                    dialog.Close();
                }
            };
            Application.Idle += idle;
            try
            {
                var command = (IStandardCommand)Create("{8B0A2A63-6C3D-4F4E-9E2B-3C7D1A5E0F21}");
                Assert.Equal(ToolsCommandCategory.TypeGuid, command.Category);
                // Any batch argument is rejected with BatchTooManyArgumentsException before a
                // dialog opens.
                Assert.Throws<BatchTooManyArgumentsException>(() => command.ExecuteBatch(new[] { "x" }));
                // With no arguments the command runs and returns only after the wizard and the
                // manager have been closed by the Idle handler.
                command.ExecuteBatch(new string[0]);
            }
            finally
            {
                Application.Idle -= idle;
            }
            // No dongle is present, so the manager shows zero containers.
            Assert.Equal(new[] { "wizard", "manager", "containers:0" }, forms);
            // The whole flow, including the empty manager, raises no error message.
            Assert.Empty(_errors);
        }

        /// <summary>Opens the update wizard on a container that the stand-in runtime does not have and
        /// goes to the given page of "what to do".</summary>
        private static UpdateLicensesWizardDialog OpenUpdateWizard(string choice)
        {
            // This container is not one the runtime knows, so every operation on it fails at the
            // dongle.
            var container = AbsentDongle();
            var wizard = new UpdateLicensesWizardDialog();
            // The wizard is set up with that one container and no licences, a server URL, one firm
            // code, and a workstation/dongle context.
            wizard.Initialize(new Dictionary<ILicenseContainer3, IEnumerable<ILicenseInfo>> { { container, new ILicenseInfo[0] } },
                "http://127.0.0.1/licenseserver/", new uint[] { 5000304u }, new LicenseManagementContext(LicenseTarget.Workstation, LicenseContainer.Dongle, null));
            // Showing the form and pumping messages lets its load handling run before the radio
            // buttons are set.
            wizard.Show();
            Application.DoEvents();
            // choice names the private radio button of the wanted action; PerformNext moves from
            // the choice page to that action's page.
            Field<RadioButton>(wizard, choice).Checked = true;
            wizard.Wizard.PerformNext();
            return wizard;
        }

        [Fact]
        public void TicketCheckRefusesAnythingButFiveGroupsOfFive()
        {
            using (UpdateLicensesWizardDialog wizard = OpenUpdateWizard("_activateLicenseRadioButton"))
            {
                // IsValidTicket is private and is called directly through reflection, so the
                // format rule is checked apart from the page flow.
                MethodInfo isValid = typeof(UpdateLicensesWizardDialog).GetMethod("IsValidTicket", BindingFlags.Instance | BindingFlags.NonPublic);
                Func<string, bool> check = t => (bool)isValid.Invoke(wizard, new object[] { t });
                // Only five groups of five letters or digits, joined by hyphens, pass. A last
                // group of four fails, an underscore in place of a hyphen fails, a "!" fails, and
                // a last group of six fails.
                Assert.True(check("ABCDE-12345-FGHIJ-67890-KLMNO"));
                Assert.False(check("ABCDE-12345-FGHIJ-67890-KLMN"));
                Assert.False(check("ABCDE_12345-FGHIJ-67890-KLMNO"));
                Assert.False(check("ABCDE-12345-FGHIJ-67890-KLMN!"));
                Assert.False(check("ABCDE-12345-FGHIJ-67890-KLMNOP"));

                // A ticket of two groups is refused on Next: exactly one error appears and the
                // wizard stays on the activation page.
                Field<TextBoxBase>(wizard, "_ticketIdTextBox").Text = "ABCDE-12345";
                wizard.Wizard.PerformNext();
                Assert.Equal(new[] { Properties_InvalidTicket }, _errors);
                Assert.Equal("_activationPage", wizard.Wizard.SelectedPage.Name);
            }
        }

        /// <summary>
        /// Must match the wizard's message text exactly, because the assertion compares whole
        /// strings.
        /// </summary>
        private const string Properties_InvalidTicket = "The ticket is not valid: it has five groups of five letters or digits, e.g. ABCDE-12345-FGHIJ-67890-KLMNO.";

        [Fact]
        public void WellFormedTicketEndsInTheServersRefusal()
        {
            using (UpdateLicensesWizardDialog wizard = OpenUpdateWizard("_activateLicenseRadioButton"))
            {
                // A well-formed ticket passes the format check, so Next goes on to contact the
                // configured server with the first container.
                Field<TextBoxBase>(wizard, "_ticketIdTextBox").Text = "ABCDE-12345-FGHIJ-67890-KLMNO";
                Field<ComboBox>(wizard, "_cbContainer").SelectedIndex = 0;
                wizard.Wizard.PerformNext();
                string error = Assert.Single(_errors);
                // The server refuses the connection, and the one error names both the refusal and
                // the server's host.
                Assert.Contains("refused", error);
                Assert.Contains("127.0.0.1", error);
                // After the failure the wizard stays on the activation page so the user can retry.
                Assert.Equal("_activationPage", wizard.Wizard.SelectedPage.Name);
            }
        }

        /// <summary>
        /// Runs twice: once for the request page, which writes a context file, and once for the
        /// install page, which reads an update file. Each row names the page's own container box
        /// and file box.
        /// </summary>
        [Theory]
        [InlineData("_requestLicenseRadioButton", "_cbContainer2", "_contextFileTextBox")]
        [InlineData("_installLicenseRadioButton", "_cbContainer3", "_installLicenseTextBox")]
        public void RequestAndUpdateFilesEndInTheDonglesRefusal(string choice, string containerBox, string fileBox)
        {
            using (UpdateLicensesWizardDialog wizard = OpenUpdateWizard(choice))
            {
                Field<ComboBox>(wizard, containerBox).SelectedIndex = 0;
                // The file lives in the temp folder; the error asserted below comes from the
                // container, not from the file.
                Field<TextBox>(wizard, fileBox).Text = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "h6-licence.WibuCmRaX");
                // The vendor is entered as the text of a numeric firm code.
                Field<ComboBox>(wizard, "_vendorComboBox").Text = "5000304";
                wizard.Wizard.PerformFinish();
                string error = Assert.Single(_errors);
                Assert.Contains("No dongle or soft container is connected", error);
                // DialogResult stays None, so the wizard remains open after the failure.
                Assert.Equal(DialogResult.None, wizard.DialogResult);
            }
        }

        [Fact]
        public void InstallingWithNoContainerPickedAsksForOne()
        {
            using (UpdateLicensesWizardDialog wizard = OpenUpdateWizard("_installLicenseRadioButton"))
            {
                // An index of -1 means no container is picked; Finish stops with "Select a
                // container." as the only error.
                Field<ComboBox>(wizard, "_cbContainer3").SelectedIndex = -1;
                Field<TextBox>(wizard, "_installLicenseTextBox").Text = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "h21-licence.WibuCmRaU");
                wizard.Wizard.PerformFinish();
                Assert.Equal(new[] { "Select a container." }, _errors);
                Assert.Equal(DialogResult.None, wizard.DialogResult);
            }
        }

        [Fact]
        public void BorrowDialogListsNothingToBorrow()
        {
            using (var dialog = new BorrowLicenseDialog(AbsentDongle()))
            {
                // The absent dongle offers nothing to borrow, so the list is empty and both the
                // borrow and return buttons stay disabled.
                Assert.Empty(Field<ListView>(dialog, "_lvAvailableLicenses").Items);
                Assert.False(Field<Button>(dialog, "_btnBorrowLicense").Enabled);
                Assert.False(Field<Button>(dialog, "_btnReturnLicense").Enabled);
                Assert.False(AbsentDongle().CanBorrowLicense);
            }
            // Opening the borrow dialog for this container shows no error.
            Assert.Empty(_errors);
        }

        [Fact]
        public void RequiredPlugInLicenceIsListedAsMissing()
        {
            var name = new PlugInName(new Guid("{6a0d7e43-2b18-4c55-9f3e-1d2c3b4a5e60}"), new Version(1, 0));
            // Registers a plug-in with primary and alternative protection data so the provider has
            // a required licence to report; it is unregistered in finally so the plug-in cache is
            // left as it was.
            ComponentManager.Singleton.PlugInCache.Register(name, new PlugInInformation
            {
                Title = "Motion",
                Company = "Vendor",
                LicenseProtectionData = new[] { "CodeMeter", "5000304", "4128", "http://127.0.0.1/act", "act@example.invalid", "AllowNetwork" },
                AlternativeLicenseProtectionData = new[] { "CodeMeter", "6000437,x,101597", "4129", "http://127.0.0.1/alt", "alt@example.invalid" },
            });
            try
            {
                var provider = (ILicenseProvider)Create("{2D86593E-5F3B-4291-B3DD-AC726AAED6B6}");
                var context = new LicenseManagementContext(LicenseTarget.Workstation, LicenseContainer.Dongle, null);
                Assert.True(provider.AcceptsTarget(context));
                // No dongle is present, so the provider lists no containers.
                Assert.Empty(provider.GetAllContainer(context));

                // For a container of no known kind, the provider reports the plug-in's required
                // licence as one missing entry.
                ILicenseInfo missing = Assert.Single(provider.GetAllLicenses(context, new UnknownContainer()));
                // The expected values mix both registrations: the firm code and the network flag
                // match the primary data, while the product code and the activation URL match the
                // alternative data. The name comes from the plug-in title, and the state is
                // Invalid.
                Assert.Equal(("Motion", 4129u, 5000304u, LicenseState.Invalid, true, "http://127.0.0.1/alt"),
                    (missing.Name, missing.ProductCode, missing.FirmCode, missing.State, missing.AllowNetwork, missing.ActivationUrl));
                Assert.NotEqual(LicenseState.Licensed, missing.State);

                // A dongle that the runtime does not have: its licences can't be read; the error is shown.
                Assert.Null(provider.GetAllLicenses(context, AbsentDongle()));
                // Reading from the absent dongle returns null and shows exactly one error.
                Assert.Contains("No dongle or soft container is connected", Assert.Single(_errors));
            }
            finally
            {
                ComponentManager.Singleton.PlugInCache.Unregister(name);
            }
        }

        /// <summary>A container of none of the workstation kinds (no licences are read from it).</summary>
        private class UnknownContainer : ILicenseContainer
        {
            /// <summary>
            /// Every capability is false and every operation throws NotSupportedException, so any
            /// attempt by the provider to use this container fails the test.
            /// </summary>
            public bool CanBlink => false;
            public bool CanUpdateLicenses => false;
            public bool CanReturnLicense => false;
            public bool CanRestoreLicense => false;
            public bool CanBorrowLicense => false;
            public string DisplayName => "unknown";
            public long Handle => 0;
            public string SerialNumber => "0";
            public bool Activate(string stUrl, string stTicketId, IEnumerable<uint> firmCodes, IEnumerable<int> licenseIds) => throw new NotSupportedException();
            public void Blink() => throw new NotSupportedException();
            public void CreateContextFile(IEnumerable<uint> firmCodes, string stFileName) => throw new NotSupportedException();
            public bool InstallUpdateFile(string stFilename) => throw new NotSupportedException();
            public bool ReturnLicense(string stTicketId, uint nFirmCode, string stUrl, IEnumerable<int> licenseIds) => throw new NotSupportedException();
        }
    }
}
