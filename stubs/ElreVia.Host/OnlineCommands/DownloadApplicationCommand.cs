// Stand-in for the IDE's download commands (PELTELOR.ElreVia.OnlineCommands): "online download"
// and "online onlinechange" send the active application's code to the device (logged in first);
// "online bootproject FILE" writes the boot project to a file; "online deleteapp NAME" deletes an
// application from the device. In the window the last two ask for the file and the application.
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineCommands
{
    [TypeGuid("{70d294b8-f56a-4fc3-a487-2b190f36fd7a}")]
    public class DownloadApplicationCommand : OnlineCommandBase
    {
        public override string Name => "Download";
        public override string[] BatchCommand => new[] { "online", "download" };

        public override void ExecuteBatch(string[] arguments)
        {
            CheckArguments(arguments, 0, 0);
            IOnlineApplication app = LoggedInApplication();
            app.Download(false);
            Report("Downloaded; code id " + app.CodeId);
        }
    }

    [TypeGuid("{81e3a5c9-067b-40d4-b598-3c2a1047fe8b}")]
    public class OnlineChangeCommand : OnlineCommandBase
    {
        public override string Name => "Online change";
        public override string[] BatchCommand => new[] { "online", "onlinechange" };

        public override void ExecuteBatch(string[] arguments)
        {
            CheckArguments(arguments, 0, 0);
            IOnlineApplication app = LoggedInApplication();
            app.Download(true);
            Report("Changed online; code id " + app.CodeId);
        }
    }

    [TypeGuid("{92f4b6da-178c-41e5-86a9-4d3b2158af9c}")]
    public class BootProjectCommand : OnlineCommandBase
    {
        public override string Name => "Create boot project";
        public override string[] BatchCommand => new[] { "online", "bootproject" };

        public override string[] CreateBatchArguments()
        {
            using (var dialog = new SaveFileDialog { Title = Name, Filter = "Boot applications (*.app)|*.app|All files (*.*)|*.*", DefaultExt = "app" })
            {
                string[] files = dialog.ShowFileDialog(Core.ComponentModel.ComponentModel.Singleton.FrameForm?.Form);
                return files.Length == 1 ? files : null;
            }
        }

        public override void ExecuteBatch(string[] arguments)
        {
            CheckArguments(arguments, 1, 1);
            ActiveApplication(null).CreateBootProject(arguments[0]);
            Report("Boot project written to " + arguments[0]);
        }
    }

    [TypeGuid("{a305c7eb-289d-42f6-97ba-5e4c3269b0ad}")]
    public class DeleteApplicationCommand : OnlineCommandBase
    {
        public override string Name => "Delete application from device";
        public override string[] BatchCommand => new[] { "online", "deleteapp" };

        /// <summary>The application to delete; the active one's name is proposed.</summary>
        public override string[] CreateBatchArguments()
            => ArgumentsDialog.Ask(Name, new[] { "Application" },
                ObjectManager.GetMetaObjectStub(Core.Engine.Instance.Projects.PrimaryProject.Handle, ActiveApplicationGuid(null)).Name);

        public override void ExecuteBatch(string[] arguments)
        {
            CheckArguments(arguments, 1, 1);
            IOnlineDevice device = ActiveApplication(null).OnlineDevice;
            SetCredentials(device);
            device.Connect();
            device.DeleteApplication(arguments[0]);
            Report("Deleted " + arguments[0] + " from the device.");
        }
    }
}
