/*
 * Breakpoint and stepping tests that build their project through the host program's command line,
 * give PLC_PRG a declaration and three implementation lines, answer every prompt with Yes and log
 * in before each test. Each test then works through one of four paths: BPManager directly, the
 * host's menu commands through RunInWindow, a BreakpointDialog, or the main window's menu. Most
 * tests check both the manager's list and the breakpoints the StandInDevice application holds.
 * Line(n) turns an implementation line into the position that breakpoints, the cursor and the
 * current statement share. Dispose clears breakpoints, views and device state so that the next
 * test starts empty.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.Breakpoints;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.HostProgram;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.Utilities;
using Xunit;

namespace ElreVia.Tests.Part003
{
    /// <summary>
    /// Breakpoints and stepping against the stand-in device, on a project Device "PLC" > "Plc Logic" >
    /// application "App" > program "PLC_PRG" (three statement lines), logged in.
    /// </summary>
    public class BreakpointTests : Part022.ProjectTestBase
    {
        /// <summary>
        /// One statement per line, so positions Line(0) to Line(2) each hold exactly one statement;
        /// s is a STRING, which the data breakpoint test uses as a variable the dialog refuses.
        /// </summary>
        private const string Implementation = "x := x + 1;\ny := x;\ns := 'a';";
        private readonly IProject _project;
        private readonly Guid _appGuid;
        private readonly Guid _pouGuid;

        public BreakpointTests()
        {
            // The device state is reset before the project is built, so breakpoints or
            // applications left from a failed test cannot leak into this one.
            StandInDevice.Reset();
            StandInDevice.DefaultUsers.Clear();
            // Each "--add" gives a type, a dotted parent path and a name; the empty parent puts
            // the device at the top, and each later object is placed under the path built from the
            // names before it.
            var (rc, _, error) = RunHost("--project", PathOf("p.project"), "--add", "Device", "", "PLC", "--add", "PlcLogic", "PLC", "Plc Logic",
                "--add", "ApplicationObject", "PLC.Plc Logic", "App", "--add", "POU", "PLC.Plc Logic.App", "PLC_PRG", "--list-objects");
            // A nonzero return code fails the test with the host's error text as the message.
            Assert.True(rc == 0, error);
            // RunHost is expected to leave its project open in the engine as the primary project;
            // the GUIDs below are looked up in it by dotted path.
            _project = Engine.Instance.Projects.PrimaryProject;
            _appGuid = Find(_project, "PLC.Plc Logic.App");
            _pouGuid = Find(_project, "PLC.Plc Logic.App.PLC_PRG");
            // The POU is taken for modification and only stored again by SetObject, so the new
            // declaration and implementation take effect only after that call.
            IMetaObject pou = ObjectMgr.GetObjectToModify(_project.Handle, _pouGuid);
            ((POU)pou.Object).Declaration = "PROGRAM PLC_PRG\nVAR\n\tx : INT;\n\ty : INT;\n\ts : STRING;\nEND_VAR\n";
            ((POU)pou.Object).ImplementationText = Implementation;
            ObjectMgr.SetObject(pou, true);
            // Every question raised from here on, during login or by later commands, is answered
            // Yes without a dialog; Dispose sets it back to null.
            MessageService.BatchAnswer = (stMessage, choice) => PromptResult.Yes;
            App.Login();
        }

        /// <summary>
        /// Order matters: views are closed and breakpoints cleared while the application still
        /// exists, and only then is the application disposed and the device reset.
        /// </summary>
        public override void Dispose()
        {
            MessageService.BatchAnswer = null;
            var frame = (Frame)Engine.Instance.Frame;
            // Editors opened by OpenEditorAt stay open in the shared frame; closing them here
            // keeps the active view of one test out of the next.
            foreach (IView view in frame.GetViews())
                frame.CloseView(view);
            // The BPManager is a shared instance, so breakpoints not cleared here would still be
            // listed for the next test's application.
            foreach (IBP bp in BPMgr.GetBreakpoints(_appGuid))
                BPMgr.ClearBreakpoint(bp);
            (App as IDisposable)?.Dispose();
            StandInDevice.Reset();
            base.Dispose();
        }

        /// <summary>
        /// These properties resolve on each use rather than caching, so each one reads the current
        /// shared instance and the application currently known for _appGuid.
        /// </summary>
        private static IOnlineManager OnlineMgr => (IOnlineManager)ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, false);

        private static BPManager BPMgr => (BPManager)ComponentModel.Singleton.GetSharedInstance(typeof(BPManager));

        private IOnlineApplication App => OnlineMgr.GetApplication(_appGuid);

        private StandInDevice.Application OnDevice => StandInDevice.Get("local").FindApplication("App");

        /// <summary>The combined position of implementation line n (0-based).</summary>
        private static long Line(int n) => PositionHelper.CombinePosition(LanguageModelManager.ImplementationPositionBase + n, 0);

        /// <summary>
        /// Opens PLC_PRG, makes it the active view and puts the cursor at the start of the line;
        /// the "at the cursor" commands, FindSuitableBreakpoint, RunToCursor and set next statement
        /// read the active view's selection.
        /// </summary>
        private StandInTextEditorView OpenEditorAt(int nLine)
        {
            var view = (StandInTextEditorView)Engine.Instance.Frame.OpenEditorView(ObjectMgr.GetMetaObjectStub(_project.Handle, _pouGuid), Guid.Empty, null);
            Engine.Instance.Frame.ActiveView = view;
            view.Select(Line(nLine), 0);
            return view;
        }

        private IBP SetBreakpointAt(int nLine)
        {
            // No condition and HitCountCondition.Always with a hit count of -1 make an
            // unconditional breakpoint; SetBreakpoint must report success, and only
            // EnableBreakpoint puts it on the device.
            IBP bp = BPMgr.CreateBreakpoint(_appGuid, _project.Handle, _pouGuid, Line(nLine), null, null, HitCountCondition.Always, -1);
            Assert.True(BPMgr.SetBreakpoint(bp));
            BPMgr.EnableBreakpoint(bp);
            return bp;
        }

        [Fact]
        public void ViewsOpenAndListTheBreakpoints()
        {
            IBP bp = SetBreakpointAt(1);
            RunInWindow("view", "breakpoints");
            RunInWindow("view", "callstack");
            IView[] views = Engine.Instance.Frame.GetViews();
            BreakpointView breakpointView = views.OfType<BreakpointView>().Single();
            Assert.Single(views.OfType<CallstackView>());
            // The breakpoint view fills its tree only after its control is loaded, which needs a
            // shown form and a pass of the message loop.
            using (var form = new System.Windows.Forms.Form())
            {
                // The view lists the breakpoints once it is shown (loaded) in a window.
                form.Controls.Add(breakpointView.Control);
                form.Show();
                System.Windows.Forms.Application.DoEvents();
                var tree = breakpointView.Control.Controls.OfType<PELTELOR.ElreVia.Controls.Controls.TreeTableView>().Single();
                Assert.Equal(1, tree.Model.Sentinel.ChildCount);
                PELTELOR.ElreVia.Controls.Controls.ITreeTableNode node = tree.Model.Sentinel.GetChild(0);
                // Column 0 holds the POU name, column 2 reads "Any" for a breakpoint with no tasks
                // set, and column 4 shows the hit count condition.
                Assert.Equal("PLC_PRG", node.GetValue(0)?.ToString());
                Assert.Equal("Any", node.GetValue(2));
                Assert.Equal("Always", node.GetValue(4));
                // A change of the listed breakpoint shows its tasks anew.
                ((BP)bp).Tasks = new[] { "MainTask", "Fast" };
                BPMgr.DisableBreakpoint(bp);
                Assert.Equal("MainTask, Fast", node.GetValue(3));
            }
        }

        [Fact]
        public void NewBreakpointThroughTheDialogRefusesAConditionThatIsNotBool()
        {
            OpenEditorAt(1);
            IBP proposal = NewBreakpointCommand.FindSuitableBreakpoint();
            Assert.NotNull(proposal);
            var dialog = new BreakpointDialog();
            dialog.Initialize(new ObjectId(_project.Handle, _appGuid), proposal, false, false);
            // "x + 1" is an INT expression, so Accept refuses it and leaves the dialog open for
            // another try.
            dialog.Condition = "x + 1";
            Assert.False(dialog.Accept());
            dialog.Condition = "x > 3";
            dialog.HitCountCondition = HitCountCondition.Equal;
            dialog.HitCount = 2;
            Assert.True(dialog.Accept());
            Assert.True(BPMgr.SetBreakpoint(dialog.Breakpoint));
            BPMgr.EnableBreakpoint(dialog.Breakpoint);
            StandInDevice.Breakpoint onDevice = OnDevice.Breakpoints.Single();
            // The condition reaches the device with a trailing semicolon added, the hit count as
            // given, and the hit count condition as its enum value cast to ushort.
            Assert.Equal("x > 3;", onDevice.Condition);
            Assert.Equal(2, onDevice.HitCount);
            Assert.Equal((ushort)HitCountCondition.Equal, onDevice.HitCountCondition);
        }

        [Fact]
        public void ToggleEnableDisableAndClearAtTheCursor()
        {
            OpenEditorAt(0);
            // Toggle with no breakpoint at the cursor line creates one and enables it, so it is at
            // once on the device.
            RunInWindow("breakpoints", "toggle");
            IBP bp = BPMgr.GetBreakpoints(_appGuid).Single();
            Assert.True(bp.IsEnabled);
            Assert.Single(OnDevice.Breakpoints);

            // Disable takes the breakpoint off the device but keeps it in the manager; enable
            // sends the same breakpoint again.
            RunInWindow("breakpoints", "disable");
            Assert.False(bp.IsEnabled);
            Assert.Empty(OnDevice.Breakpoints);
            RunInWindow("breakpoints", "enable");
            Assert.True(bp.IsEnabled);
            Assert.Single(OnDevice.Breakpoints);

            // A second toggle on the same line removes the breakpoint from both the manager and
            // the device.
            RunInWindow("breakpoints", "toggle");
            Assert.Empty(BPMgr.GetBreakpoints(_appGuid));
            Assert.Empty(OnDevice.Breakpoints);
        }

        [Fact]
        public void DebugMenuOfTheMainWindowShowsTheCommandsAfterLoginAndTogglesABreakpoint()
        {
            // Logged out, the debug commands are hidden; Item opens each menu so that its items
            // recompute Available before they are read.
            App.Logout();
            using (MainWindow window = Host.MainWindows.Show())
            {
                Assert.False(Host.MainWindows.Item(window, "Toggle Breakpoint").Available);
                App.Login();
                OpenEditorAt(1);
                ToolStripMenuItem toggle = Host.MainWindows.Item(window, "Toggle Breakpoint");
                Assert.True(toggle.Available && toggle.Enabled);
                Assert.True(Host.MainWindows.Item(window, "Step Over").Available);
                // The click acts on the cursor line of the editor opened above, so the new
                // breakpoint sits at Line(1).
                toggle.PerformClick();
                Assert.Equal(Line(1), BPMgr.GetBreakpoints(_appGuid).Single().Position);
                Assert.Single(OnDevice.Breakpoints);
            }
        }

        [Fact]
        public void RunHaltsAtTheBreakpointAndStepsThroughThePOU()
        {
            SetBreakpointAt(0);
            // Start runs the cycle until the breakpoint at Line(0), so the application is halted
            // when Start returns.
            App.Start();
            Assert.Equal(ApplicationState.BreakpointReached, App.ApplicationState);
            // The current statement names the POU and the position of the halt; the remaining out
            // values are not checked here.
            Assert.True(BPMgr.GetCurrentStatement(_appGuid, out int nProject, out Guid objectGuid, out long nPosition, out _, out _, out _, out _));
            Assert.Equal(_pouGuid, objectGuid);
            Assert.Equal(Line(0), nPosition);
            ICallStackEntry2 frame = (ICallStackEntry2)App.CallStack.Single();
            Assert.Equal(_pouGuid, frame.LocationInformation.SourcePosition.ObjectGuid);

            Assert.True(BPMgr.CanStepOver(_appGuid));
            BPMgr.StepOver(_appGuid);
            BPMgr.GetCurrentStatement(_appGuid, out _, out _, out nPosition, out _, out _, out _, out _);
            Assert.Equal(Line(1), nPosition);
            BPMgr.StepInto(_appGuid);
            BPMgr.GetCurrentStatement(_appGuid, out _, out _, out nPosition, out _, out _, out _, out _);
            Assert.Equal(Line(2), nPosition);
            // Out of the POU: the next cycle halts at the breakpoint again.
            BPMgr.StepOut(_appGuid);
            BPMgr.GetCurrentStatement(_appGuid, out _, out _, out nPosition, out _, out _, out _, out _);
            Assert.Equal(Line(0), nPosition);
            // Stepping uses no breakpoints of its own that stay on the device: only the one set at
            // Line(0) is still listed there.
            Assert.Single(OnDevice.Breakpoints);

            OpenEditorAt(2);
            // RunToCursor runs from the halt at Line(0) until the cursor line of the editor just
            // opened, Line(2).
            BPMgr.RunToCursor(_appGuid);
            BPMgr.GetCurrentStatement(_appGuid, out _, out _, out nPosition, out _, out _, out _, out _);
            Assert.Equal(Line(2), nPosition);

            // Set next statement, at the breakpoint of the first line.
            OpenEditorAt(0);
            RunInWindow("breakpoints", "setnextstatement");
            BPMgr.GetCurrentStatement(_appGuid, out _, out _, out nPosition, out _, out _, out _, out _);
            Assert.Equal(Line(0), nPosition);
        }

        [Fact]
        public void SetNextStatementMovesTheHaltToALineWithoutABreakpoint()
        {
            // The halt at Line(0) comes first; the cursor is then put on Line(2), which has no
            // breakpoint, and set next statement moves the halt there without running.
            SetBreakpointAt(0);
            App.Start();
            OpenEditorAt(2);
            RunInWindow("breakpoints", "setnextstatement");
            BPMgr.GetCurrentStatement(_appGuid, out _, out _, out long nPosition, out _, out _, out _, out _);
            Assert.Equal(Line(2), nPosition);
        }

        [Fact]
        public void AnEditorIsOnlineWithItsApplicationWhileThatIsLoggedIn()
        {
            StandInTextEditorView view = OpenEditorAt(0);
            // An editor opened while logged in is online with its application at once; logout sets
            // its online application to Guid.Empty, and the toggle after a new login must still
            // reach the device.
            Assert.Equal(_appGuid, view.OnlineState.OnlineApplication);
            App.Logout();
            Assert.Equal(Guid.Empty, view.OnlineState.OnlineApplication);
            App.Login();
            RunInWindow("breakpoints", "toggle");
            Assert.Single(OnDevice.Breakpoints);
        }

        [Fact]
        public void SteppingWhenNotLoggedInSaysSo()
        {
            App.Logout();
            // A stepping command run from the command line with no application logged in ends with
            // return code 1 and that message in the error text.
            var (rc, _, error) = RunHost("--run", "breakpoints", "stepover");
            Assert.Equal(1, rc);
            Assert.Contains(Strings.NoApplicationLoggedIn, error);
        }

        [Fact]
        public void DataBreakpointsKeepToTheLimitsOfTheDevice()
        {
            var dialog = new BreakpointDialog();
            // The third argument true opens the dialog for a data breakpoint, which is given by
            // DataVariable instead of a position.
            dialog.Initialize(new ObjectId(_project.Handle, _appGuid), null, true, false);
            dialog.DataVariable = "PLC_PRG.s";
            // A STRING variable is refused; the INT variables x and y are each accepted.
            Assert.False(dialog.Accept());
            foreach (string stVariable in new[] { "PLC_PRG.x", "PLC_PRG.y" })
            {
                dialog.DataVariable = stVariable;
                Assert.True(dialog.Accept());
                BPMgr.SetBreakpoint(dialog.Breakpoint);
                BPMgr.EnableBreakpoint(dialog.Breakpoint);
                // A new dialog is needed for each variable because the accepted dialog's
                // Breakpoint now belongs to the manager.
                dialog = new BreakpointDialog();
                dialog.Initialize(new ObjectId(_project.Handle, _appGuid), null, true, false);
            }
            Assert.Equal(2, OnDevice.Breakpoints.Count(b => b.Data));
            // With two data breakpoints already on the device, a third is refused even for an INT
            // variable that was accepted before.
            dialog.DataVariable = "PLC_PRG.x";
            Assert.False(dialog.Accept());
        }

        [Fact]
        public void ConditionWithInstancesAndCrc()
        {
            // The instance path "PLC.App.PLC_PRG" becomes the check THIS = ADR(.PLC_PRG), ANDed to
            // the condition, which is put in parentheses so that its own operators keep their
            // precedence.
            var bp = new BP(_appGuid, _project.Handle, _pouGuid, Line(0), 0) { Condition = "x > 3", InstancePaths = new[] { "PLC.App.PLC_PRG" } };
            int nSignature = ((ILanguageModelManager)ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false))
                .GetCompileContext(_appGuid).GetSignature(_pouGuid).Id;
            Assert.Equal("(x > 3) AND (THIS = ADR(.PLC_PRG))", ConditionalBreakpoint.AddInstancesToCondition(bp, nSignature, _appGuid).ToString());

            byte[] check = Encoding.ASCII.GetBytes("123456789");
            // A one-shot CRC over the nine digits must equal the expected constant, and over no
            // bytes it must be 0.
            Assert.Equal(0xCBF43926u, new CRCSum().CRC32Finish(check, check.Length));
            Assert.Equal(0u, new CRCSum().CRC32Finish(new byte[0], 0));
            var crc = new CRCSum();
            // Update over the first 4 bytes carries the running value into Finish over the other
            // 5, so the split run must give the same constant as the one-shot run.
            crc.CRC32Update(check, 4);
            Assert.Equal(0xCBF43926u, crc.CRC32Finish(check.Skip(4).ToArray(), 5));
        }
    }
}
