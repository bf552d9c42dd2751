using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Online.OnlineManager;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.TaskConfigObject;
using PELTELOR.ElreVia.TaskConfigObject.LicensedSoftwareMetrics;
using PELTELOR.ElreVia.Utilities;
using Xunit;

namespace ElreVia.Tests.Part027
{
    public class TaskConfigObjectTests : TaskConfigTestBase
    {
        /// <summary>
        /// The dotted path of the task configuration that CreateProject makes when a device sits at
        /// the top; task paths append the task name.
        /// </summary>
        private const string TC = "Dev.Plc.App.TaskConfig";

        [Fact]
        public void TwoTasksBuildWithTaskListCallPousAndImplicitTypes()
        {
            CreateProject(true, "MainTask", "FreeTask", "Sync");
            Set(TC + ".MainTask", o => ((TaskObject)o).PouNames = "PLC_PRG");
            // FreeTask is freewheeling with priority 2, and Sync is then tied to it as its parent.
            Set(TC + ".FreeTask", o => { var t = (TaskObject)o; t.KindOf = KindOfTask.Freewheeling; t.Priority = "2"; t.PouNames = "Other"; });
            // The parent is named by its task name, so the generated dummy string is sized to that
            // name: 'FreeTask' has 8 characters, hence STRING(8).
            Set(TC + ".Sync", o => { var t = (TaskObject)o; t.KindOf = KindOfTask.ParentSync; t.ParentSynchronTask = "FreeTask"; t.PouNames = "Other"; });

            var dump = new System.IO.StringWriter();
            // Passing a writer makes the build dump its language model, which the assertions below
            // search as plain text.
            IList<IMessage> messages = StandInBuildCommand.Build(Project.Handle, dump);

            Assert.Empty(messages);
            string stModel = dump.ToString();
            Assert.Contains("<task-list", stModel);
            Assert.Contains("name=\"CallTask__MainTask\"", stModel);
            Assert.Contains("name=\"CallTask__FreeTask\"", stModel);
            foreach (string stType in new[] { "_Implicit_KindOfTask", "_Implicit_Task_Info", "_Implicit_TaskGroup_Info", "_Implicit_Task_Config_Info" })
                Assert.Contains("name=\"" + stType + "\"", stModel);
            Assert.Contains("__taskinfo_MainTask: _Implicit_Task_Info", stModel);
            Assert.Contains("KindOf := _implicit_freewheeling", stModel);
            Assert.Contains("dwInterval := 10000", stModel);
            Assert.Contains("name=\"__Setup__Call__POU\"", stModel);
            // A parent-sync task's dummy string holds the whole parent name.
            Assert.Contains("__dummy__Sync: STRING(8) := 'FreeTask';", stModel);
        }

        /// <summary>
        /// Each row holds a change applied to the task "Bad", a fragment of the expected error
        /// text, the message position, and whether the error belongs to the task configuration
        /// rather than to the task.
        /// </summary>
        public static IEnumerable<object[]> FaultyTasks => new[]
        {
            new object[] { (Action<TaskObject>)(t => t.Priority = "99"), "Invalid task priority", PositionInfo.BeginPriorityText, false },
            new object[] { (Action<TaskObject>)(t => t.Interval = "T#0ms"), "Invalid task interval", PositionInfo.BeginIntervalText, false },
            new object[] { (Action<TaskObject>)(t => { t.Interval = "1500"; t.IntervalUnit = "µs"; }), "system tick (T#1ms)", PositionInfo.BeginIntervalText, false },
            // A TIME interval above the maximum: the checker compares µs (the ms value gave the general message).
            new object[] { (Action<TaskObject>)(t => t.Interval = "T#20s"), "exceeds the maximum cycle time", PositionInfo.BeginIntervalText, false },
            // Two tasks of the same name: reported at the task configuration instead of throwing.
            new object[] { (Action<TaskObject>)(t => t.TaskName = "Other"), "'Other' is used more than once", PositionInfo.None, true },
        };

        [Theory]
        [MemberData(nameof(FaultyTasks))]
        public void CheckerReportsEachFaultAtItsObjectAndPosition(Action<TaskObject> fault, string stText, PositionInfo position, bool bAtConfig)
        {
            Guid tc = CreateProject(true, "Bad", "Other");
            // The last row renames "Bad" to "Other", so both tasks carry the same name.
            Set(TC + ".Bad", o => fault((TaskObject)o));

            IList<IMessage> messages = StandInBuildCommand.Build(Project.Handle, null);

            IMessage error = Assert.Single(messages, m => m.Severity == Severity.Error);
            Assert.Contains(stText, error.Text);
            // A configuration-level fault points at the task configuration's GUID; every other
            // fault points at the faulty task.
            Assert.Equal(bAtConfig ? tc : Find(TC + ".Bad"), error.ObjectGuid);
            Assert.Equal((long)position, error.Position);
            // Even a failing build leaves a kept language model for the configuration, which then
            // holds the error call task instead of the real ones.
            Assert.Contains("name=\"CallTask__TaskConfig__ERROR\"", LanguageModelMgr.KeptLanguageModels[Project.Handle + ":" + tc]);
        }

        [Fact]
        public void ListenerGivesNameBasedGuidsStableOverSaveAndReopenAndRenameRepublishes()
        {
            Guid tc = CreateProject(true, "MainTask");
            // The GUID comes only from the listener type GUID, the configuration GUID and a fixed
            // name, so it can be computed again after reopening.
            Guid expected = GuidHelper.CreateNameBasedGuid(AddTaskConfigListener.TYPEGUID, tc, "KIND_OF_TASK_ENUM_GUID");
            Assert.Equal(expected, Read<TaskConfigObject>(tc).KIND_OF_TASK_ENUM_GUID);
            // Different names put into the derivation must give different GUIDs.
            Assert.NotEqual(Read<TaskConfigObject>(tc).TASK_STRUCT_GUID, Read<TaskConfigObject>(tc).KIND_OF_TASK_ENUM_GUID);

            string stPath = Project.Path;
            Project.Save();
            // Everything is closed before the same path is opened again, so the reopened project
            // is read back from disk.
            CloseAll();
            Project = PELTELOR.ElreVia.HostProgram.Projects.OpenOrCreate(stPath);
            Assert.Equal(expected, Read<TaskConfigObject>(tc).KIND_OF_TASK_ENUM_GUID);
            Assert.Equal("IEC-Tasks", Read<TaskConfigObject>(tc).GetTaskGroups().Single().Groupname);

            // The key combines the project handle and the configuration GUID, and it is taken
            // after reopening because the handle belongs to the opened project.
            string stKey = Project.Handle + ":" + tc;
            LanguageModelMgr.RemoveLanguageModelOfObject(Project.Handle, tc);
            // Renaming the application makes the configuration publish its language model again,
            // which fills the removed key once more.
            ObjectMgr.RenameObject(Project.Handle, Find("Dev.Plc.App"), "App2");
            Assert.Contains("name=\"CallTask__MainTask\"", LanguageModelMgr.KeptLanguageModels[stKey]);
        }

        [Fact]
        public void TaskGroupsComeFromTheTargetOrDefaultAndMetricTellsSeveralCores()
        {
            // Without a device the project hangs below plain folders, and only the default group
            // exists: it is the default group and has core -1.
            Guid tc = CreateProject(false, "MainTask");
            ITaskGroup group = Read<TaskConfigObject>(tc).GetTaskGroups().Single();
            Assert.Equal(("IEC-Tasks", -1, true), (group.Groupname, group.Core, group.DefaultGroup));
            CloseAll();

            // These lines are appended to the default settings; the values separated by '|' give
            // two groups, IEC-Tasks on core 0 and Fast on core 1.
            UseDeviceSettings(@"taskconfiguration\taskgroups\taskgroup\groupname=IEC-Tasks|Fast",
                @"taskconfiguration\taskgroups\taskgroup\core=0|1");
            tc = CreateProject(true, "MainTask");
            Assert.Equal(new[] { "IEC-Tasks:0", "Fast:1" }, Read<TaskConfigObject>(tc).GetTaskGroups().Select(g => g.Groupname + ":" + g.Core));
            var provider = new TaskGroupAssignmentLicensedSoftwareMetricProvider();
            provider.Initialize(Project.Handle, Find("Dev"));
            Assert.True(provider.FeatureInUse);
            // With the groups on cores 0 and 1, the provider reports the feature in use with size
            // 1.
            Assert.Equal(1UL, provider.Size);
            // The download asks its metric providers for the application's stored metric.
            ILicensedSoftwareMetricCheckableDuringDownloadProvider download = Assert.Single(PELTELOR.ElreVia.OnlineManager.APEnvironment.CreateLicensedSoftwareMetricProviders());
            ILicensedSoftwareMetricCheckableDuringDownload metric = download.GetMetricForApplication(Project.Handle, Find("Dev.Plc.App"));
            Assert.Equal((8785u, 1L, 1u), (metric.ProductCode, metric.Value, metric.ConversionFactor));

            // Both groups are moved onto core 0.
            Set(TC, o => ((TaskConfigObject)o).SetTaskGroups(new ITaskGroup[] { new TaskGroup("IEC-Tasks", 0, true, true), new TaskGroup("Fast", 0, false, true) }));
            // The provider reads the new groups only after CodeChanged; afterwards the feature is
            // off and the stored metric value drops to 0.
            provider.CodeChanged(Find("Dev.Plc.App"), false);
            Assert.False(provider.FeatureInUse);
            Assert.Equal(0L, download.GetMetricForApplication(Project.Handle, Find("Dev.Plc.App")).Value);
        }

        [Fact]
        public void TargetWithTwoCoresAndNoGroupsBuildsWithTheDefaultGroupOnAnyCoreButNotWithAGroupOnAMissingCore()
        {
            string stSettings = Path.Combine(Folder, "nogroups.settings");
            // Every task-group line is left out of the default settings, so the configuration
            // falls back to the default group on core -1.
            File.WriteAllLines(stSettings, File.ReadAllLines(StandInTargetSettings.DefaultFile).Where(l => !l.Contains(@"\taskgroups\taskgroup\")));
            StandInTargetSettings.TargetSettingsFile = stSettings;
            Guid tc = CreateProject(true, "MainTask");
            Assert.Equal(-1, Read<TaskConfigObject>(tc).GetTaskGroups().Single().Core);

            // A build with the default group on core -1 must produce no error.
            Assert.DoesNotContain(StandInBuildCommand.Build(Project.Handle, null), m => m.Severity == Severity.Error);

            // Core 2 is beyond cores 0 and 1, so the build must report exactly one error.
            Set(TC, o => ((TaskConfigObject)o).SetTaskGroups(new ITaskGroup[] { new TaskGroup("IEC-Tasks", 2, true, true) }));
            Assert.Contains("assigned to a core that the device does not have", Assert.Single(StandInBuildCommand.Build(Project.Handle, null), m => m.Severity == Severity.Error).Text);
        }
    }
}
