/*
 * Tests the online layer against StandInDevice: login, download, online change, boot project file,
 * execution control, writing, forcing, and deleting the application. The constructor runs the host
 * program in-process to build and open the project, gives PLC_PRG an INT counter, and answers
 * every prompt Yes while keeping its text in _lastPrompt. Online objects come from IOnlineManager:
 * App is the online application for _appGuid, and Device is the StandInDevice named "local". Some
 * tests also call the host program with --run, in-process or as separate processes that share
 * device state through a folder. Dispose disposes the online application if it is disposable,
 * resets the device, then lets the base close the projects.
 */
using System;
using System.IO;
using System.Linq;
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Online.OnlineManager;
using PELTELOR.ElreVia.OnlineCommands;
using PELTELOR.ElreVia.OnlineManager;
using PELTELOR.ElreVia.POUObject;
using Xunit;

namespace ElreVia.Tests.Part024
{
    /// <summary>
    /// The online layer against the stand-in device, on a project Device "PLC" > "Plc Logic" >
    /// application "App" > program "PLC_PRG", built with the host program.
    /// </summary>
    public class OnlineTests : Part022.ProjectTestBase
    {
        /// <summary>
        /// The primary project that the host run in the constructor left open.
        /// </summary>
        private readonly IProject _project;
        /// <summary>
        /// GUID of App, used to look up the online application and to resolve variable references.
        /// </summary>
        private readonly Guid _appGuid;
        /// <summary>
        /// Set by the BatchAnswer hook; tests clear it to see whether a login asked anything.
        /// </summary>
        private string _lastPrompt;

        public OnlineTests()
        {
            // Device state is static, so it is cleared before building; with no default users,
            // only tests that add one to Device.Users check a password.
            StandInDevice.Reset();
            StandInDevice.DefaultUsers.Clear();
            // Creates p.project in the test folder and adds, in order, a Device "PLC" at the top
            // level (empty parent path), its PlcLogic, the application App and the POU PLC_PRG,
            // each under the dotted path of the one before.
            var (rc, _, error) = RunHost("--project", PathOf("p.project"), "--add", "Device", "", "PLC", "--add", "PlcLogic", "PLC", "Plc Logic",
                "--add", "ApplicationObject", "PLC.Plc Logic", "App", "--add", "POU", "PLC.Plc Logic.App", "PLC_PRG", "--list-objects");
            Assert.True(rc == 0, error);
            _project = Engine.Instance.Projects.PrimaryProject;
            _appGuid = Find(_project, "PLC.Plc Logic.App");
            // PLC_PRG declares an INT x and increments it each cycle; the download and watch tests
            // use this code.
            SetCode("PROGRAM PLC_PRG\nVAR\n\tx : INT;\nEND_VAR\n", "x := x + 1;");
            // Every prompt is answered Yes, so a login that finds different code on the device
            // goes ahead without a dialog.
            MessageService.BatchAnswer = (stMessage, choice) => { _lastPrompt = stMessage; return PromptResult.Yes; };
        }

        public override void Dispose()
        {
            MessageService.BatchAnswer = null;
            (App as IDisposable)?.Dispose();
            StandInDevice.Reset();
            base.Dispose();
        }

        private static IOnlineManager OnlineMgr => (IOnlineManager)ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, false);

        private IOnlineApplication App => OnlineMgr.GetApplication(_appGuid);

        private StandInDevice Device => StandInDevice.Get("local");

        /// <summary>
        /// Takes an editable copy of PLC_PRG, replaces its declaration and body, and stores it back
        /// with SetObject, so the next login sees the changed code.
        /// </summary>
        private void SetCode(string stDeclaration, string stImplementation)
        {
            IMetaObject pou = ObjectMgr.GetObjectToModify(_project.Handle, Find(_project, "PLC.Plc Logic.App.PLC_PRG"));
            ((POU)pou.Object).Declaration = stDeclaration;
            ((POU)pou.Object).ImplementationText = stImplementation;
            ObjectMgr.SetObject(pou, true);
        }

        [Fact]
        public void LoginChecksThePasswordAndTheDeviceType()
        {
            Device.Users["admin"] = "secret";
            App.OnlineDevice.SetCredentials("admin", "wrong");
            // With a wrong password the device refuses the login, and the application stays logged
            // out.
            OnlineManagerException refused = Assert.Throws<OnlineManagerException>(() => App.Login());
            Assert.Contains("refused", refused.Message);
            Assert.False(App.IsLoggedIn);

            App.OnlineDevice.SetCredentials("admin", "secret");
            App.Login();
            Assert.True(App.IsLoggedIn);
            Assert.True(App.OnlineDevice.IsConnected);

            // A second device object of another type at the same address does not match the device.
            var (rc, _, error) = RunHost("--add", "Device", "", "PLC2", "--list-objects");
            Assert.True(rc == 0, error);
            Guid plc2 = Find(_project, "PLC2");
            IMetaObject meta = ObjectMgr.GetObjectToModify(_project.Handle, plc2);
            ((DeviceIdentification)((PELTELOR.ElreVia.DeviceObject.IDeviceObject)meta.Object).DeviceIdentification).Type = 4097;
            ObjectMgr.SetObject(meta, true);
            IOnlineDevice other = OnlineMgr.GetOnlineDevice(plc2);
            other.SetCredentials("admin", "secret");
            // Connect throws before connecting, naming both device objects and giving DeviceType
            // as the reason.
            TargetMismatchException2 mismatch = Assert.Throws<TargetMismatchException2>(() => other.Connect());
            Assert.Equal("The device 'PLC2' of the project does not match the connected device 'PLC'.", mismatch.Message);
            Assert.Equal(TargetMismatchException.MismatchReason.DeviceType, mismatch.Reason);
            Assert.False(other.IsConnected);
        }

        [Fact]
        public void DownloadIsFoundAtTheNextLoginAndChangedOnline()
        {
            App.Login();
            StandInDevice.Application onDevice = Device.FindApplication("App");
            Assert.True(onDevice.Loaded);
            Assert.Equal(1, onDevice.Downloads);
            // Tags sent by the single download, in order; the boot project test compares the boot
            // file with this list.
            Assert.Equal(new uint[] { 0, 1, 130, 133, 136, 135, 134 }, onDevice.DownloadTags);
            Assert.Equal(App.CodeId, onDevice.CodeId);
            Assert.NotEqual(Guid.Empty, App.CodeId);
            App.Logout();

            // A second login with unchanged code finds the application on the device with the same
            // code id and asks nothing.
            _lastPrompt = null;
            App.Login();
            Assert.Null(_lastPrompt);

            App.Logout();
            SetCode("PROGRAM PLC_PRG\nVAR\n\tx : INT;\nEND_VAR\n", "x := x + 2;");
            // Changed code differs from the device's, so the login prompts; after the Yes it makes
            // one online change instead of a second download, and the code ids match again.
            App.Login();
            Assert.Contains("differs from the project", _lastPrompt);
            Assert.Equal(1, onDevice.OnlineChanges);
            Assert.Equal(1, onDevice.Downloads);
            Assert.Equal(App.CodeId, onDevice.CodeId);
        }

        [Fact]
        public void BootProjectFileHoldsTheTagsOfTheDownload()
        {
            App.Login();
            string stFile = PathOf("boot.app");
            // In the window the command asks for the file.
            FileDialogHelper.BatchFileNames = dialog => new[] { stFile };
            try
            {
                RunInWindow("online", "bootproject");
            }
            finally
            {
                // Cleared so that the hook does not carry over into later tests.
                FileDialogHelper.BatchFileNames = null;
            }

            using (BinaryReader reader = new BinaryReader(File.OpenRead(stFile)))
            {
                // The boot application information (one complex tag), then the frame that creates
                // the application, then the download frames.
                Assert.Equal(129u, reader.ReadUInt32());
                // The next uint is the length of that tag's content, which is skipped unread.
                reader.ReadBytes((int)reader.ReadUInt32());
                // ServiceReader consumes one whole frame from the stream, leaving the reader at
                // the start of the next one.
                Assert.Equal((ushort)3, new ServiceReader(reader, TargetByteOrder.LittleEndian).ServiceId);
                var tags = new System.Collections.Generic.List<uint>();
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                    tags.AddRange(new ServiceReader(reader, TargetByteOrder.LittleEndian).Select(t => t.TagId).Where(t => !tags.Contains(t)));
                Assert.Equal(Device.FindApplication("App").DownloadTags, tags);
            }
        }

        [Fact]
        public void ExecutionControlChangesTheStateTheDeviceReports()
        {
            App.Login();
            int nStateChanges = 0, nResets = 0;
            var statesBeforeReset = new System.Collections.Generic.List<ApplicationState>();
            App.ApplicationStateChanged += (s, e) => nStateChanges++;
            // Records the state at the start of each reset: Run for the cold reset, stopped for
            // the original reset.
            App.BeforeApplicationReset += (s, e) => statesBeforeReset.Add(App.ApplicationState);
            App.AfterApplicationReset += (s, e) => nResets++;

            Assert.Equal(ApplicationState.stopped, App.ApplicationState);
            App.Start();
            Assert.Equal(ApplicationState.Run, App.ApplicationState);
            App.Stop();
            Assert.Equal(ApplicationState.stopped, App.ApplicationState);
            App.SingleCycle();
            Assert.Equal(ApplicationState.SingleCycle, App.ApplicationState);
            Assert.Equal(1, Device.FindApplication("App").Cycles);
            App.Start();
            App.Reset(ResetOption.ResetCold);
            Assert.Equal(1, nResets);
            Assert.Equal(ApplicationState.stopped, App.ApplicationState);
            // Five state changes: Start, Stop, SingleCycle, Start, then the stopped state left by
            // the cold reset.
            Assert.Equal(5, nStateChanges);

            // The original reset removes the application from the device, logs out, and clears the
            // code id.
            App.Reset(ResetOption.ResetOriginal);
            Assert.Equal(new[] { ApplicationState.Run, ApplicationState.stopped }, statesBeforeReset.ToArray());
            Assert.Null(Device.FindApplication("App"));
            Assert.False(App.IsLoggedIn);
            Assert.Equal(Guid.Empty, App.CodeId);
        }

        [Fact]
        public void WatchWriteForceAndRelease()
        {
            App.Login();
            // Resolves the variable by dotted name within the application, giving the reference
            // that watches are created from.
            IVarRef varRef = ((ILanguageModelManager)ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false)).GetVarReference(_appGuid, "PLC_PRG.x");
            Assert.NotNull(varRef);
            IOnlineVarRef watch = OnlineMgr.CreateWatch(varRef);
            // The watch also serves as a monitoring expression, through which values are prepared,
            // written and forced.
            var monexp = (IMonitoringExpression)watch;
            var app = (IOnlineApplication18)App;

            app.UpdateMonitoringValues();
            // The application stays stopped after login, so x is not incremented between reads and
            // shows exactly what was written.
            Assert.Equal((short)0, watch.Value);

            monexp.PreparedRawValue = BitConverter.GetBytes((short)5);
            app.WriteVariables(new[] { monexp });
            app.UpdateMonitoringValues();
            Assert.Equal((short)5, watch.Value);

            monexp.PreparedRawValue = BitConverter.GetBytes((short)7);
            // Forcing 7 marks the watch as forced and enters the variable's address in the force
            // list.
            app.ForceVariables(new[] { monexp });
            Assert.True(watch.Forced);
            Assert.NotNull(((OnlineApplication)App).ForceList.GetForceItem(varRef.AddressInfo));
            monexp.PreparedRawValue = BitConverter.GetBytes((short)9);
            // A write while forced is not seen: reads still give 7 until the release, after which
            // the written 9 appears.
            app.WriteVariables(new[] { monexp });
            app.UpdateMonitoringValues();
            Assert.Equal((short)7, watch.Value);

            Assert.True(app.ReleaseForceValues());
            Assert.False(watch.Forced);
            app.UpdateMonitoringValues();
            Assert.Equal((short)9, watch.Value);

            // Removing the only expression leaves the watch list empty after the next update.
            app.RemoveMonitoringExpression(monexp);
            app.UpdateMonitoringValues();
            Assert.Empty(((OnlineApplication)App).WatchList.GetExpressions());
            // A watch made after the release is not forced.
            IOnlineVarRef later = OnlineMgr.CreateWatch(varRef);
            app.UpdateMonitoringValues();
            Assert.False(later.Forced);
        }

        [Fact]
        public void WriteForceAndReleaseFromTheProgram()
        {
            IOnlineVarRef watch = null;
            // Creates the watch on first use, then refreshes the monitoring values before each
            // read.
            short Value()
            {
                if (watch == null)
                    watch = OnlineMgr.CreateWatch(((ILanguageModelManager)ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false)).GetVarReference(_appGuid, "PLC_PRG.x"));
                ((IOnlineApplication18)App).UpdateMonitoringValues();
                return (short)watch.Value;
            }
            // Words after "--" are the command's arguments, the variable path and the value;
            // because RunHost runs in this process, the write reaches the same device that Value
            // reads.
            Assert.Equal(0, RunHost("--run", "online", "write", "--", "PLC_PRG.x", "5").Item1);
            Assert.Equal(5, Value());
            Assert.Equal(0, RunHost("--run", "online", "force", "--", "PLC_PRG.x", "7").Item1);
            // The exit code is not checked here; the point is that the forced 7 is still what gets
            // read afterwards.
            RunHost("--run", "online", "write", "--", "PLC_PRG.x", "9");
            Assert.Equal(7, Value());
            Assert.Equal(0, RunHost("--run", "online", "release").Item1);
            Assert.Equal(9, Value());
            // "TRUE" is not an INT value, so the host exits with 1 and names the argument on
            // standard error.
            var (rc, _, error) = RunHost("--run", "online", "write", "--", "PLC_PRG.x", "TRUE");
            Assert.Equal(1, rc);
            Assert.Contains("online write: argument 1 is not a value of the variable's type", error);
        }

        [Fact]
        public void WritesOfTwoRunsAreReadBackInAThird()
        {
            // Each run of the program is a process of its own; the device keeps its state in the folder.
            SetCode("PROGRAM PLC_PRG\nVAR\n\tx : INT;\n\ty : INT;\nEND_VAR\n", "x := y;");
            // Saves the changed code so that the separate processes load it from the file.
            Assert.Equal(0, RunHost("--save").Item1);
            string stState = PathOf("device");
            foreach (string stWrite in new[] { "PLC_PRG.x 5", "PLC_PRG.y 7" })
            {
                // Runs ElreViaHost.exe from the test output folder under mono with --device-state,
                // so each process loads the device from that folder and leaves its writes there
                // for the next one.
                using (var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElreViaHost.exe")
                    + "\" --project \"" + PathOf("p.project") + "\" --device-state \"" + stState + "\" --run online write -- " + stWrite) { UseShellExecute = false, RedirectStandardError = true }))
                {
                    process.WaitForExit();
                    Assert.True(process.ExitCode == 0, process.StandardError.ReadToEnd());
                }
            }
            // Clears the device in this process, then points it at the folder that the two
            // processes wrote.
            StandInDevice.Reset();
            StandInDevice.StateFolder = stState;
            try
            {
                App.Login();
                var languageModel = (ILanguageModelManager)ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false);
                IOnlineVarRef y = OnlineMgr.CreateWatch(languageModel.GetVarReference(_appGuid, "PLC_PRG.y"));
                IOnlineVarRef x = OnlineMgr.CreateWatch(languageModel.GetVarReference(_appGuid, "PLC_PRG.x"));
                ((IOnlineApplication18)App).UpdateMonitoringValues();
                // Both writes are read back; x still reads 5, not y's 7, so no cycle ran between
                // the writes and this read.
                Assert.Equal(((short)5, (short)7), ((short)x.Value, (short)y.Value));
            }
            finally
            {
                StandInDevice.StateFolder = null;
            }
        }

        [Fact]
        public void DeleteApplicationFromTheDevice()
        {
            App.Login();
            // In the window the command asks for the application, proposing the active one.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (ArgumentsDialog dialog in System.Windows.Forms.Application.OpenForms.OfType<ArgumentsDialog>().ToArray())
                {
                    // Stopped as soon as a dialog is found, so the dialog is accepted only once.
                    timer.Stop();
                    ((System.Windows.Forms.Button)dialog.AcceptButton).PerformClick();
                }
            };
            timer.Start();
            // The using disposes the timer once the command has returned.
            using (timer)
                RunInWindow("online", "deleteapp");
            Assert.Null(Device.FindApplication("App"));
            // An application the device does not have is no error.
            App.OnlineDevice.DeleteApplication("App");
        }

        /// <summary>Runs EvaluateReply of a download on a reply frame.</summary>
        private class ReplyProbe : DownloadCommand
        {
            public ReplyProbe() : base(null, false) { }

            public ERROR Evaluate(params (int tag, ushort value)[] tags)
            {
                // Builds a little-endian reply frame in memory in which each given tag holds one
                // ushort error code.
                var writer = new TaggedServiceWriter(int.MaxValue, 0xCD55, TargetByteOrder.LittleEndian, 2, 5, 0);
                foreach (var (tag, value) in tags)
                    writer.AddDataTag(tag, ContentAlignment.Align40).Write(value);
                EvaluateReply(new ServiceReader(writer.ToArray(), TargetByteOrder.LittleEndian), new EmptyDownloadInfo(), null);
                // Reply holds the error that EvaluateReply settled on for this frame.
                return Reply;
            }
        }

        [Fact]
        public void DownloadReplyKeepsTheFirstError()
        {
            // An Ok in tag 6 does not hide an earlier error; an error in tag 6 is taken.
            Assert.Equal(ERROR.Exception, new ReplyProbe().Evaluate((1, (ushort)ERROR.Exception), (6, (ushort)ERROR.Ok)));
            Assert.Equal(ERROR.LicenseExceeded, new ReplyProbe().Evaluate((1, (ushort)ERROR.Ok), (6, (ushort)ERROR.LicenseExceeded)));
            Assert.Equal(ERROR.Ok, new ReplyProbe().Evaluate((1, (ushort)ERROR.Ok), (6, (ushort)ERROR.Ok)));
            // Tag 117 (a boot application reply) always fails the download.
            Assert.Equal(ERROR.AppNotCreated, new ReplyProbe().Evaluate((1, (ushort)ERROR.Ok), (117, (ushort)ERROR.Ok)));
        }

        [Fact]
        public void ServicesNeedALogin()
        {
            // Without a login, application services throw ApplicationNotLoggedInException, and
            // creating a device service throws OnlineManagerException.
            Assert.Throws<ApplicationNotLoggedInException>(() => App.Stop());
            Assert.Throws<ApplicationNotLoggedInException>(() => App.Download(false));
            Assert.Throws<OnlineManagerException>(() => App.OnlineDevice.CreateService(2, 17));
        }

        /// <summary>
        /// Download information with empty ids, no areas, code pieces or references, and no
        /// locations; ReplyProbe passes it to EvaluateReply.
        /// </summary>
        private class EmptyDownloadInfo : IDownloadInfo
        {
            public Guid CodeId => Guid.Empty;
            public Guid DataId => Guid.Empty;
            public IArea[] Areas => new IArea[0];
            public ICodePiece[] CodePieces => new ICodePiece[0];
            public IExternalReference[] ExternalReferences => new IExternalReference[0];
            public IDataLocation CodeInitLocation => null;
            public IDataLocation GlobalInitPointerLocation => null;
            public IDataLocation GlobalExitPointerLocation => null;
            public IDataLocation DownloadPOUPointerLocation => null;
            public IDataLocation RelocCodeLocation => null;
        }
    }
}
