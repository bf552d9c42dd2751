/*
 * Drives the task configuration editor and the task editor it works with, in a project that the
 * base class creates with the task MainTask. Editors are opened through the frame, the same way
 * the project tree opens them. Controls inside the editors are found by a recursive search by
 * type, and object state is read back through Read and Find after each editor action, undo and
 * redo. The tests cover the shown tabs and target limits, printing and preview from the main
 * window, system events with their handler functions, and monitoring while logged in. Prompts are
 * answered through MessageService.BatchAnswer, which Dispose resets.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.TaskConfigEditor;
using PELTELOR.ElreVia.TaskConfigEditor.SystemEvents;
using PELTELOR.ElreVia.TaskConfigObject;
using Xunit;

namespace ElreVia.Tests.Part014
{
    /// <summary>The task configuration editor on Dev > Plc > App > TaskConfig, opened as the project tree opens it.</summary>
    public class TaskConfigEditorTests : Part027.TaskConfigTestBase, IDisposable
    {
        /// <summary>
        /// Dotted path of the task configuration object, resolved with Find. Subpaths such as TC +
        /// ".MainTask" reach its tasks.
        /// </summary>
        private const string TC = "Dev.Plc.App.TaskConfig";
        /// <summary>
        /// Command ids passed to ExecuteStandardCommand and CanExecuteStandardCommand to undo and
        /// redo the last editor change.
        /// </summary>
        private static readonly Guid EDIT_UNDO = new Guid("{9ECCAF22-3293-4165-943E-88C2C40B4A58}");
        private static readonly Guid EDIT_REDO = new Guid("{871B29A1-9E9F-47f9-A5CE-D56C40976743}");

        /// <summary>
        /// Because the class lists IDisposable again, the interface maps to this method rather than
        /// the base one. The batch answer is therefore cleared before the base cleanup, and no
        /// answer carries over to the next test.
        /// </summary>
        public new void Dispose()
        {
            MessageService.BatchAnswer = null;
            base.Dispose();
        }

        /// <summary>
        /// Opens the editor for the configuration object. IsType fails the test if the frame
        /// returns any other view type.
        /// </summary>
        private TaskConfigEditor Open()
            => Assert.IsType<TaskConfigEditor>(Engine.Instance.Frame.OpenEditorView(ObjectMgr.GetMetaObjectStub(Project.Handle, Find(TC)), Guid.Empty, null));

        /// <summary>
        /// Depth-first search that returns the root itself if it is a T. Otherwise it returns the
        /// first match among the children in their order, or null if there is none. For example,
        /// Control&lt;TabControl&gt;(editor) finds the first tab control anywhere inside the
        /// editor.
        /// </summary>
        private static T Control<T>(Control root) where T : Control
            => root as T ?? root.Controls.Cast<Control>().Select(Control<T>).FirstOrDefault(c => c != null);

        /// <summary>
        /// Captions of the editor's first tab control, in tab order.
        /// </summary>
        private static string[] Tabs(TaskConfigEditor editor) => Control<TabControl>(editor).TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();

        [Fact]
        public void EditorShowsItsTabsAndTheTargetsLimitsAndPrintsThemPageByPage()
        {
            CreateProject(true, "MainTask");
            TaskConfigEditor editor = Open();

            Assert.Equal(new[] { "Task Groups", "Monitor", "Variable Usage", "System Events", "Properties" }, Tabs(editor));
            string[] lines = Control<TaskRootWindow>(editor).Lines;
            // The lines shown in TaskRootWindow must equal the strings the editor builds from its
            // target task info, element for element.
            Assert.Equal(TaskConfigEditor.CollectTargetTaskInfoStrings(editor.TargetTaskInfo).ToArray(), lines);
            Assert.Contains("Maximum number of tasks: 16", lines);
            Assert.Contains("Minimum cycle time: 1000 µs", lines);
            Assert.Contains("System tick: T#1ms", lines);
            Assert.Contains("Multicore: TRUE", lines);
            Assert.Contains("IEC-Tasks: MainTask", Control<PELTELOR.ElreVia.TaskConfigEditor.TaskGroups.TaskGroupsWindow>(editor).Groups);

            // WritePages renders the painter page by page into the print folder. At the default
            // page size everything fits on one page.
            string[] pages = PrintHelper.WritePages(editor.CreatePrintPainter(0, 0), Path.Combine(Folder, "print"));
            Assert.Single(pages);
            // On a page that holds four lines the limits and the event list take several pages.
            PELTELOR.ElreVia.Core.Printing.IPrintPainter painter = editor.CreatePrintPainter(0, 0);
            int nPages = 0;
            using (var bitmap = new Bitmap(400, 100))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // Height of one text line in the editor font. Pages 4 * nLine + 1 pixels tall
                // therefore hold four lines each.
                int nLine = (int)g.MeasureString("X", editor.Font, 400).Height;
                bool bMore = true;
                // Paging stops when the painter reports no more pages, or after 50 pages to guard
                // against endless paging. Each page must report a used height between 1 and the
                // page height.
                while (bMore && nPages < 50)
                {
                    bMore = painter.PrintPage(g, new Rectangle(0, 0, 400, 4 * nLine + 1), out int nHeight);
                    Assert.InRange(nHeight, 1, 4 * nLine + 1);
                    nPages++;
                }
            }
            // At least three pages are needed, and reaching 49 or fewer shows the loop ended
            // because paging finished, not because of the guard.
            Assert.InRange(nPages, 3, 49);
        }
    

        [Fact]
        public void MainWindowPrintsAndPreviewsTheEditorOfTheSelectedTab()
        {
            CreateProject(true, "MainTask");
            // Records the text of every shown message. The Print command reports the folder it
            // wrote to in such a message.
            var messages = new System.Collections.Generic.List<string>();
            Action<string, string> shown = (stCaption, stText) => messages.Add(stText);
            MessageService.MessageShown += shown;
            try
            {
                using (PELTELOR.ElreVia.HostProgram.MainWindow window = Host.MainWindows.Show())
                {
                    TaskConfigEditor editor = Open();
                    TabPage configTab = window.Documents.SelectedTab;
                    // Opens the MainTask editor. It is called a second time below to check that an
                    // already open editor is only brought to the front.
                    Func<PELTELOR.ElreVia.Core.Views.IEditorView> openTask = () => Engine.Instance.Frame.OpenEditorView(ObjectMgr.GetMetaObjectStub(Project.Handle, Find(TC + ".MainTask")), Guid.Empty, null);
                    Control task = openTask().Control;
                    // Reselecting the configuration tab makes its editor the active view, which
                    // Print and Print preview act on.
                    window.Documents.SelectedTab = configTab;
                    Assert.Same(editor, Engine.Instance.Frame.ActiveView);
                    Host.MainWindows.Item(window, "Print").PerformClick();
                    // The folder is the text after " written to ", which is 12 characters long.
                    // For "Pages written to C:\p", this gives "C:\p".
                    string stFolder = messages.Last().Substring(messages.Last().IndexOf(" written to ") + 12);
                    Assert.Single(Directory.GetFiles(stFolder, "page*.png"));
                    Directory.Delete(stFolder, true);

                    // opening the open task editor again brings its tab to the front
                    openTask();
                    Assert.True(window.Documents.SelectedTab.Contains(task));
                    window.Documents.SelectedTab = configTab;
                    int nPages = 0;
                    // The preview form is modal, so PerformClick blocks until the preview closes.
                    // The timer polls every 50 ms, counts the preview images 827 pixels wide,
                    // closes the form, and disposes itself so it acts only once.
                    var timer = new Timer { Interval = 50 };
                    timer.Tick += (s, e) =>
                    {
                        Form preview = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Text == "Print preview");
                        if (preview == null)
                            return;
                        timer.Dispose();
                        nPages = Control<FlowLayoutPanel>(preview).Controls.OfType<PictureBox>().Count(p => p.Image.Width == 827);
                        preview.Close();
                    };
                    timer.Start();
                    Host.MainWindows.Item(window, "Print preview...").PerformClick();
                    Assert.Equal(1, nPages);
                }
            }
            finally
            {
                // Unsubscribes even after a failure, so later tests don't add to this list.
                MessageService.MessageShown -= shown;
            }
        }

        /// <summary>
        /// Read again on every access, so each check sees the state after the last command.
        /// </summary>
        private TaskConfigObject Config => Read<TaskConfigObject>(Find(TC));

        /// <summary>
        /// Joins the events as name:function:active with ";" between them, for example
        /// "StartDone:OnStart:True". It gives "" when there are no events.
        /// </summary>
        private string Events => string.Join(";", Config.SystemEventList.Select(e => e.Eventname + ":" + e.FunctionToCallName + ":" + e.Active));

        /// <summary>Whether the application has an object of that name.</summary>
        private bool Exists(string stName)
            => ObjectMgr.GetMetaObjectStub(Project.Handle, Find("Dev.Plc.App")).SubObjectGuids.Any(g => ObjectMgr.GetMetaObjectStub(Project.Handle, g).Name == stName);

        /// <summary>
        /// Runs the command, then compares the event string. Each name in functions must exist in
        /// the application, or, when it is prefixed with "!", must not exist. For example,
        /// "!OnStart" asserts OnStart is gone.
        /// </summary>
        private void Step(TaskConfigEditor editor, Guid command, string stEvents, params string[] functions)
        {
            editor.ExecuteStandardCommand(command);
            Assert.Equal(stEvents, Events);
            foreach (string stFunction in functions)
                Assert.True(stFunction.StartsWith("!") ? !Exists(stFunction.Substring(1)) : Exists(stFunction), stFunction);
        }

        [Fact]
        public void SystemEventIsAddedWithItsHandlerSwitchedRenamedRemovedAndEachStepUndone()
        {
            CreateProject(true, "MainTask");
            TaskConfigEditor editor = Open();
            SysEventsConfigWindow window = Control<SysEventsConfigWindow>(editor);
            // Replaces showing the dialog: it fills in OnStart as the function and answers OK
            // without any UI.
            window.DialogShower = dialog => { ((AddEventDialog)dialog).FunctionName = "OnStart"; return DialogResult.OK; };

            // Adding the event also creates the function OnStart with the declaration checked
            // below, and the event starts active.
            window.Controller.AddEvent();
            Assert.Equal("StartDone:OnStart:True", Events);
            Assert.Equal("FUNCTION OnStart : DWORD\nVAR_IN_OUT\n\tEventPrm: EVTPARAM_CmpApp;\nEND_VAR\nVAR\nEND_VAR\n", Read<POU>(Find("Dev.Plc.App.OnStart")).Declaration);
            // This implementation text is checked again after remove and undo, to prove that undo
            // restores the function's content and not just its name.
            Set("Dev.Plc.App.OnStart", o => ((POU)o).ImplementationText = "OnStart := 1;");
            // Undo removes both the event and the function created with it; redo brings both back.
            Step(editor, EDIT_UNDO, "", "!OnStart");
            Step(editor, EDIT_REDO, "StartDone:OnStart:True", "OnStart");

            EventNode node = window.Controller.EventModel.GetNode(0);
            // Switching the active column off changes only the flag, and it can be undone and
            // redone.
            node.SetValue(EventModel.COLUMN_ACTIVE, false);
            Assert.Equal("StartDone:OnStart:False", Events);
            Step(editor, EDIT_UNDO, "StartDone:OnStart:True");
            Step(editor, EDIT_REDO, "StartDone:OnStart:False");

            // Renaming the handler raises a prompt. Yes renames the function itself, so OnStart2
            // exists and OnStart does not.
            MessageService.BatchAnswer = (stMessage, choice) => PromptResult.Yes;
            node.SetValue(EventModel.COLUMN_FUNCTION, "OnStart2");
            Assert.Equal("StartDone:OnStart2:False", Events);
            Assert.True(Exists("OnStart2") && !Exists("OnStart"));
            Step(editor, EDIT_UNDO, "StartDone:OnStart:False", "OnStart", "!OnStart2");
            Step(editor, EDIT_REDO, "StartDone:OnStart2:False", "OnStart2", "!OnStart");

            // RemoveEvent acts on the selected node. It also deletes the handler function, which
            // undo restores together with its implementation text.
            window.SelectNode(node);
            window.Controller.RemoveEvent();
            Assert.Equal("", Events);
            Assert.False(Exists("OnStart2"));
            Step(editor, EDIT_UNDO, "StartDone:OnStart2:False", "OnStart2");
            Assert.Equal("OnStart := 1;", Read<POU>(Find("Dev.Plc.App.OnStart2")).ImplementationText);
            Step(editor, EDIT_REDO, "", "!OnStart2");
        }
    

        [Fact]
        public void HandlerNameMustBeAnIdentifierAndAnExistingFunctionIsBoundWithoutPrompt()
        {
            CreateProject(true, "MainTask");
            PELTELOR.ElreVia.HostProgram.Projects.Add(Project.Handle, "POU", "Dev.Plc.App", "Existing");
            Set("Dev.Plc.App.Existing", o => ((POU)o).Declaration = "FUNCTION Existing : DWORD\nVAR\nEND_VAR\n");
            TaskConfigEditor editor = Open();
            SysEventsConfigWindow window = Control<SysEventsConfigWindow>(editor);
            window.DialogShower = dialog => { ((AddEventDialog)dialog).FunctionName = "OnStart"; return DialogResult.OK; };
            window.Controller.AddEvent();
            string stPrompt = null;
            MessageService.BatchAnswer = (stMessage, choice) => { stPrompt = stMessage; return PromptResult.Yes; };
            EventNode node = window.Controller.EventModel.GetNode(0);

            // Neither "1st" nor "On__Start" is accepted as a handler name, so the binding stays
            // OnStart.
            node.SetValue(EventModel.COLUMN_FUNCTION, "1st");
            node.SetValue(EventModel.COLUMN_FUNCTION, "On__Start");
            Assert.Equal("StartDone:OnStart:True", Events);

            // Binding to a function that already exists shows no prompt and keeps OnStart. Undo
            // restores the binding to OnStart without removing Existing.
            node.SetValue(EventModel.COLUMN_FUNCTION, "Existing");
            Assert.Null(stPrompt);
            Assert.Equal("StartDone:Existing:True", Events);
            Assert.True(Exists("OnStart") && Exists("Existing"));
            Step(editor, EDIT_UNDO, "StartDone:OnStart:True", "OnStart", "Existing");
        }

        [Fact]
        public void WhileLoggedInTheMonitorTabAndTheTaskIconsShowTheStatesTheDeviceReports()
        {
            CreateProject(true, "MainTask");
            PELTELOR.ElreVia.HostProgram.Projects.Add(Project.Handle, "POU", "Dev.Plc.App", "PLC_PRG");
            // MainTask calls PLC_PRG, so the application has code to log in with.
            Set(TC + ".MainTask", o => ((TaskObject)o).PouNames = "PLC_PRG");
            // Yes answers every prompt raised during login and logout.
            MessageService.BatchAnswer = (stMessage, choice) => PromptResult.Yes;
            var onlineMgr = (IOnlineManager)PELTELOR.ElreVia.Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, false);
            var languageModel = (ILanguageModelManager)PELTELOR.ElreVia.Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false);
            Guid app = Find("Dev.Plc.App");
            IOnlineApplication online = onlineMgr.GetApplication(app);
            TaskConfigEditor editor = Open();
            PELTELOR.ElreVia.TaskEditor.Configuration.TaskEditor taskEditor = Assert.IsType<PELTELOR.ElreVia.TaskEditor.Configuration.TaskEditor>(
                Engine.Instance.Frame.OpenEditorView(ObjectMgr.GetMetaObjectStub(Project.Handle, Find(TC + ".MainTask")), Guid.Empty, null));
            // Makes an undoable change in the task editor, so the undo checks below show that undo
            // is unavailable while logged in and available again after logout.
            taskEditor.Apply(c => c.PriorityChanged("2"));
            // The project tree draws the icons the registered decorators give.
            var tree = new PELTELOR.ElreVia.HostProgram.ProjectTreeView(null);
            // Icons the project tree gives MainTask's node through the registered decorators.
            // Offline there are none.
            Func<Icon[]> icons = () => tree.Decorate(tree.FindNode(Find(TC + ".MainTask"))).Icons;
            using (var form = new Form())
            {
                // The editor and tree are hosted in a shown form while the test runs.
                form.Controls.Add(editor);
                form.Controls.Add(tree);
                form.Show();
                try
                {
                    Assert.Empty(icons());
                    online.Login();
                    Assert.True(editor.Monitoring);
                    Assert.False(taskEditor.CanExecuteStandardCommand(EDIT_UNDO));
                    // Writes the status value 3 as two bytes into the application of the device
                    // registered as "local". The key is "area:offset", taken from the address of
                    // __taskinfo_MainTask.wTaskStatus. The test expects this value to show as
                    // "Valid, Active" once monitoring values are updated.
                    var address = (IAbsoluteAddressInfo)languageModel.GetVarReference(app, "__taskinfo_MainTask.wTaskStatus").AddressInfo;
                    ELREVIA.Online.Services.StandInDevice.Get("local").FindApplication("App").Values[address.Area + ":" + address.Offset] = BitConverter.GetBytes((ushort)3);
                    ((IOnlineApplication18)online).UpdateMonitoringValues();

                    Assert.Equal("Valid, Active", Control<MonitorWindow>(editor).GetRow("MainTask")[1]);
                    Assert.Single(icons());

                    // After logout the monitor row is blank, the node icon is gone, and monitoring
                    // is off.
                    online.Logout();
                    Assert.False(editor.Monitoring);
                    Assert.Equal("", Control<MonitorWindow>(editor).GetRow("MainTask")[1]);
                    Assert.Empty(icons());
                    Assert.True(taskEditor.CanExecuteStandardCommand(EDIT_UNDO));
                }
                finally
                {
                    // Logs out only if an assertion failed while logged in, so the next test
                    // starts offline.
                    if (online.IsLoggedIn)
                        online.Logout();
                    form.Close();
                }
            }
        }
    }
}
