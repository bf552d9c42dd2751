/*
 * Drives the task editor of MainTask, in projects that the base class creates with the named
 * tasks. Each test changes the task through editor.Apply, reads the stored TaskObject back, and
 * checks the fields and messages the editor shows. Undo and redo go through Step, which compares
 * both the stored call list and the shown list. Input assistant choices come from
 * InputAssistantService.BatchChoice, which Dispose resets. Drag and drop is raised by invoking the
 * list view's protected handlers through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.InputAssistant;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.TaskEditor.Configuration;
using Xunit;

namespace ElreVia.Tests.Part015
{
    /// <summary>The task editor on Dev > Plc > App > TaskConfig > MainTask, opened as the project tree opens it.</summary>
    public class TaskEditorTests : Part027.TaskConfigTestBase, IDisposable
    {
        private const string TASK = "Dev.Plc.App.TaskConfig.MainTask";
        private static readonly Guid EDIT_UNDO = new Guid("{9ECCAF22-3293-4165-943E-88C2C40B4A58}");
        private static readonly Guid EDIT_REDO = new Guid("{871B29A1-9E9F-47f9-A5CE-D56C40976743}");

        /// <summary>
        /// Because the class lists IDisposable again, this method is the one called on disposal. It
        /// clears the assistant choice before the base cleanup.
        /// </summary>
        public new void Dispose()
        {
            InputAssistantService.BatchChoice = null;
            base.Dispose();
        }

        /// <summary>
        /// Opens the task editor for the given path, MainTask by default. IsType fails if the frame
        /// returns another view type.
        /// </summary>
        private TaskEditor Open(string stPath = TASK)
        {
            IMetaObjectStub stub = ObjectMgr.GetMetaObjectStub(Project.Handle, Find(stPath));
            return Assert.IsType<TaskEditor>(Engine.Instance.Frame.OpenEditorView(stub, Guid.Empty, null));
        }

        /// <summary>
        /// Reads the task object again on each call, so the checks see the state after the last
        /// action.
        /// </summary>
        private TaskObject Task(string stPath = TASK) => Read<TaskObject>(Find(stPath));

        [Fact]
        public void EditorOffersTheTargetsKindsShowsTheTaskAndUndoesAPriorityChange()
        {
            CreateProject(true, "MainTask");
            TaskEditor editor = Open();

            // With the default device settings, all five kinds are offered. The Event field is
            // hidden for a cyclic task.
            Assert.Equal(new[] { KindOfTask.Cyclic, KindOfTask.Event, KindOfTask.External, KindOfTask.Freewheeling, KindOfTask.Status }, editor.OfferedTaskTypes);
            Assert.Equal("1", editor.GetShownText(EEditorPosition.Priority));
            Assert.Equal("10", editor.GetShownText(EEditorPosition.Interval));
            Assert.Equal("ms", editor.GetShownText(EEditorPosition.IntervalUnit));
            Assert.Equal("IEC-Tasks", editor.GetShownText(EEditorPosition.TaskGroup));
            Assert.False(editor.IsFieldVisible(EEditorPosition.Event));

            // The input " 5 " is stored trimmed as "5", and the empty message means it was
            // accepted. Undo restores "1" in both the object and the field.
            editor.Apply(c => c.PriorityChanged(" 5 "));
            Assert.Equal("5", Task().Priority);
            Assert.Equal(string.Empty, editor.GetMessage(EEditorPosition.Priority));
            Assert.True(editor.CanExecuteStandardCommand(EDIT_UNDO));
            editor.ExecuteStandardCommand(EDIT_UNDO);
            Assert.Equal("1", Task().Priority);
            Assert.Equal("1", editor.GetShownText(EEditorPosition.Priority));
            editor.ExecuteStandardCommand(EDIT_REDO);
            Assert.Equal("5", Task().Priority);
        }
    

        [Fact]
        public void PriorityRangeIsTheTargetsOrFixedForImplicitTasksAndKindsFollowTheTargetsLimits()
        {
            // The device settings turn off event and status tasks and allow one freewheeling task.
            // Because Free is made freewheeling, that limit is already used up.
            UseDeviceSettings(@"taskconfiguration\supportevent=false", @"taskconfiguration\supportstatus=false", @"taskconfiguration\maxfreetasks=1");
            CreateProject(true, "MainTask", "Free");
            Set(TASK.Replace("MainTask", "Free"), o => ((TaskObject)o).KindOf = KindOfTask.Freewheeling);
            TaskEditor editor = Open();
            Assert.Equal(new[] { KindOfTask.Cyclic, KindOfTask.External, KindOfTask.Freewheeling }, editor.OfferedTaskTypes);

            // Both 40 and the non-integer 1.5 get the same range message.
            editor.Apply(c => c.PriorityChanged("40"));
            Assert.Equal("The priority is out of the range the device allows.", editor.GetMessage(EEditorPosition.Priority));
            editor.Apply(c => c.PriorityChanged("1.5"));
            Assert.Equal("The priority is out of the range the device allows.", editor.GetMessage(EEditorPosition.Priority));

            // A second freewheeling task is refused: the kind stays.
            editor.Apply(c => c.TaskTypeChanged(KindOfTask.Freewheeling));
            Assert.Equal(KindOfTask.Cyclic, Task().KindOf);
            editor.Apply(c => c.TaskTypeChanged(KindOfTask.External));
            Assert.Equal(KindOfTask.External, Task().KindOf);
            // An external task shows the ExternalEvent field and hides Interval.
            Assert.True(editor.IsFieldVisible(EEditorPosition.ExternalEvent));
            Assert.False(editor.IsFieldVisible(EEditorPosition.Interval));

            // Implicit tasks take -31..62 and cannot be edited.
            Set(TASK, o => { ((TaskObject)o).Implicit = true; ((TaskObject)o).Priority = "40"; });
            editor.Reload();
            Assert.Equal(string.Empty, editor.GetMessage(EEditorPosition.Priority));
            Assert.False(editor.IsFieldEnabled(EEditorPosition.Priority));
        }

        [Fact]
        public void ProgramCallsAreAddedThroughTheInputAssistantMovedChangedRemovedAndUndone()
        {
            CreateProject(true, "MainTask");
            foreach (string stPou in new[] { "PLC_PRG", "Prog2", "FB1" })
                PELTELOR.ElreVia.HostProgram.Projects.Add(Project.Handle, "POU", "Dev.Plc.App", stPou);
            Set("Dev.Plc.App.FB1", o => ((PELTELOR.ElreVia.POUObject.POU)o).Declaration = "FUNCTION_BLOCK FB1\nVAR\nEND_VAR\n");
            TaskEditor editor = Open();
            string[] offered = null;
            string stChoice = "Prog2";
            // Records the names the assistant offers and answers with stChoice; a null choice
            // cancels.
            InputAssistantService.BatchChoice = items => { offered = items; return stChoice; };

            editor.Apply(c => c.AddPOUCall(null));
            // Only PLC_PRG and Prog2 are offered; FB1 is declared as a FUNCTION_BLOCK and is not
            // offered. New calls are appended, giving "Prog2,PLC_PRG".
            Assert.Equal(new[] { "PLC_PRG", "Prog2" }, offered);
            stChoice = "PLC_PRG";
            editor.Apply(c => c.AddPOUCall(null));
            Assert.Equal("Prog2,PLC_PRG", Task().PouNames);
            Assert.Equal(new[] { "Prog2", "PLC_PRG" }, editor.ShownPOUs);

            // Moving index 1 up swaps it with index 0.
            editor.Apply(c => c.MovePOUUp(1));
            Assert.Equal("PLC_PRG,Prog2", Task().PouNames);
            Step(editor, EDIT_UNDO, "Prog2,PLC_PRG");
            Step(editor, EDIT_REDO, "PLC_PRG,Prog2");

            // Replaces the call at index 1 with the assistant's answer PLC_PRG, so a duplicate
            // call is allowed. The final undo returns to "PLC_PRG,Prog2" before the removal.
            editor.Apply(c => c.ChangePOUCall(null, 1));
            Assert.Equal("PLC_PRG,PLC_PRG", Task().PouNames);
            Step(editor, EDIT_UNDO, "PLC_PRG,Prog2");
            Step(editor, EDIT_REDO, "PLC_PRG,PLC_PRG");
            Step(editor, EDIT_UNDO, "PLC_PRG,Prog2");

            // Removing index 0 drops PLC_PRG from both the object and the shown list.
            editor.Apply(c => c.RemovePOU(0));
            Assert.Equal("Prog2", Task().PouNames);
            Assert.Equal(new[] { "Prog2" }, editor.ShownPOUs);
            Step(editor, EDIT_UNDO, "PLC_PRG,Prog2");
            Step(editor, EDIT_REDO, "Prog2");

            // Cancelling the assistant adds nothing.
            stChoice = null;
            editor.Apply(c => c.AddPOUCall(null));
            Assert.Equal("Prog2", Task().PouNames);
        }

        /// <summary>Raises a drag event of the control as Windows Forms does; returns the effect it answered.</summary>
        private static DragDropEffects Drag(Control control, string stHandler, IDataObject data)
        {
            // The source allows Move and Copy, and the effect starts as None. The handler, for
            // example "OnDragOver", is found by name among Control's non-public instance methods
            // and invoked. The effect the handler set is returned, or None if it set none.
            var e = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Move | DragDropEffects.Copy, DragDropEffects.None);
            typeof(Control).GetMethod(stHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
            return e.Effect;
        }

        [Fact]
        public void ProgramsDraggedFromTheProjectTreeAreAddedAsCallsOtherPousAreRefused()
        {
            CreateProject(true, "MainTask");
            foreach (string stPou in new[] { "PLC_PRG", "FB1" })
                PELTELOR.ElreVia.HostProgram.Projects.Add(Project.Handle, "POU", "Dev.Plc.App", stPou);
            Set("Dev.Plc.App.FB1", o => ((PELTELOR.ElreVia.POUObject.POU)o).Declaration = "FUNCTION_BLOCK FB1\nVAR\nEND_VAR\n");
            TaskEditor editor = Open();
            // The call list is the only ListView among the editor's grandchildren.
            ListView pous = editor.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<ListView>().Single();
            using (var tree = new PELTELOR.ElreVia.HostProgram.ProjectTreeView(null))
            {
                // Builds drag data the way the project tree does when a node is dragged.
                DataObject fb = tree.CreateDragData(tree.FindNode(Find("Dev.Plc.App.FB1")));
                DataObject program = tree.CreateDragData(tree.FindNode(Find("Dev.Plc.App.PLC_PRG")));

                // The function block is refused with None, and dropping it anyway adds no call.
                Assert.Equal(DragDropEffects.None, Drag(pous, "OnDragOver", fb));
                Drag(pous, "OnDragDrop", fb);
                Assert.Equal(string.Empty, Task().PouNames);
                // A program is accepted with Copy, dropping it adds PLC_PRG, and one undo removes
                // it again.
                Assert.Equal(DragDropEffects.Copy, Drag(pous, "OnDragEnter", program));
                Drag(pous, "OnDragDrop", program);
                Assert.Equal("PLC_PRG", Task().PouNames);
                Assert.Equal(new[] { "PLC_PRG" }, editor.ShownPOUs);
                editor.ExecuteStandardCommand(EDIT_UNDO);
                Assert.Equal(string.Empty, Task().PouNames);
            }
        }

        /// <summary>
        /// Runs the command and checks the stored names against the shown list, in order. For
        /// example, "PLC_PRG,Prog2" must show as ["PLC_PRG", "Prog2"].
        /// </summary>
        private void Step(TaskEditor editor, Guid command, string stExpected)
        {
            editor.ExecuteStandardCommand(command);
            Assert.Equal(stExpected, Task().PouNames);
            Assert.Equal(stExpected.Split(','), editor.ShownPOUs);
        }
    }
}
