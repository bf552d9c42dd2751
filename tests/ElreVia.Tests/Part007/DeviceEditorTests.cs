using System.Linq;
using System.Text;
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DeviceCommunicationEditor;
using PELTELOR.ElreVia.DeviceEditor;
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

        [Fact]
        public void DeviceEditorShowsTheBackupPageWhichBacksUpAndRestores()
        {
            StandInDevice.Reset();
            var (rc, _, error) = RunHost("--project", PathOf("p.project"), "--add", "Device", "", "PLC", "--list-objects");
            Assert.True(rc == 0, error);
            IProject project = Engine.Instance.Projects.PrimaryProject;
            StandInDevice device = StandInDevice.Get("local");
            device.Files["$PlcLogic$/App/App.app"] = Encoding.ASCII.GetBytes("code");

            var view = Assert.IsType<StandInDeviceEditorView>(Engine.Instance.Frame.OpenEditorView(ObjectMgr.GetMetaObjectStub(project.Handle, Find(project, "PLC")), System.Guid.Empty, null));
            try
            {
                var service = Assert.Single(view.Pages.OfType<BackupAndRestoreService>());
                var page = (BackupAndRestoreControl)service.Control;
                Assert.Same(page, view.Tabs.TabPages.Cast<System.Windows.Forms.TabPage>().Single(t => t.Text == "BackupAndRestore").Controls[0]);
                Assert.True(page.Backup(PathOf("plc.tbf")));
                device.Files.Clear();
                Assert.True(page.Restore(PathOf("plc.tbf")));
                Assert.Equal("code", Encoding.ASCII.GetString(device.Files["$PlcLogic$/App/App.app"]));
            }
            finally
            {
                view.Control.Dispose();
            }
        }
    }
}
