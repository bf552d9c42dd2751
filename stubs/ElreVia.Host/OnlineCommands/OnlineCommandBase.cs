// Stand-in for the IDE's online commands (PELTELOR.ElreVia.OnlineCommands): the common part of the
// host's Online menu and batch commands. Each calls the online manager that the component model
// hands out (part 024's OnlineApplicationManager) for the active application of the primary
// project: the application named by a dotted path, or else the first application object.
using System;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineCommands
{
    public abstract class OnlineCommandBase : IStandardCommand
    {
        public Guid Category => ComponentModel.GetTypeGuid(typeof(OnlineCommandCategory));
        public abstract string Name { get; }
        public string Description => Name;
        public string ToolTipText => Name;
        public Icon SmallIcon => null;
        public Icon LargeIcon => null;
        public abstract string[] BatchCommand { get; }
        public virtual bool Enabled => ActiveApplicationGuid(null) != Guid.Empty;
        public virtual string[] CreateBatchArguments() => new string[0];
        public void AddedToUI() { }
        public void RemovedFromUI() { }
        public bool IsVisible(bool bContextMenu) => !bContextMenu;

        public abstract void ExecuteBatch(string[] arguments);

        public static IOnlineManager OnlineManager
            => (IOnlineManager)ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, false);

        protected static IObjectManager ObjectManager
            => (IObjectManager)ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, true);

        /// <summary>The application at the dotted path (e.g. "Device.PLC_Logic.Application"), or the
        /// first application object of the primary project when the path is null; Guid.Empty if none.</summary>
        public static Guid ActiveApplicationGuid(string stPath)
        {
            IProject project = Engine.Instance.Projects.PrimaryProject;
            IObjectManager om = ObjectManager;
            if (project == null || om == null)
                return Guid.Empty;
            foreach (Guid guid in om.GetAllObjects(project.Handle))
            {
                IMetaObjectStub stub = om.GetMetaObjectStub(project.Handle, guid);
                bool bApplication = stub.ObjectType != null && stub.ObjectType.GetInterfaces().Any(i => i.Name == "IApplicationObject");
                if (bApplication && (stPath == null || string.Equals(om.GetDottedFullName(project.Handle, guid), stPath, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(stub.Name, stPath, StringComparison.OrdinalIgnoreCase)))
                    return guid;
            }
            return Guid.Empty;
        }

        /// <summary>The online application of the active application; throws if there is none.</summary>
        public static IOnlineApplication ActiveApplication(string stPath)
        {
            Guid guid = ActiveApplicationGuid(stPath);
            IOnlineApplication app = guid == Guid.Empty ? null : OnlineManager.GetApplication(guid);
            if (app == null)
                throw new BatchArgumentException("There is no application" + (stPath != null ? " '" + stPath + "'" : string.Empty) + " below a device.");
            return app;
        }

        /// <summary>The user and password for the device that the commands log in with (null: none).</summary>
        public static string UserName { get; set; }
        public static string Password { get; set; }

        /// <summary>The active application, logged in first (see SetCredentials) if it is not.</summary>
        public static IOnlineApplication LoggedInApplication()
        {
            IOnlineApplication app = ActiveApplication(null);
            if (!app.IsLoggedIn)
            {
                SetCredentials(app.OnlineDevice);
                app.Login();
            }
            return app;
        }

        /// <summary>The credentials of the device's next login: UserName and Password, or else in the
        /// window those typed in the online UI's login dialog.</summary>
        public static void SetCredentials(IOnlineDevice device)
        {
            if (UserName != null)
                device.SetCredentials(UserName, Password);
            else if (Core.MessageService.Interactive)
                OnlineUI.LoginDialog.Ask(device);
        }

        protected void CheckArguments(string[] arguments, int nMin, int nMax)
        {
            int n = arguments?.Length ?? 0;
            if (n < nMin)
                throw new BatchTooFewArgumentsException(BatchCommand, n, nMin);
            if (n > nMax)
                throw new BatchTooManyArgumentsException(BatchCommand, n, nMax);
        }

        /// <summary>A result: in the window on the message view, in batch on standard output.</summary>
        protected static void Report(string stText)
        {
            if (Core.MessageService.Interactive)
                ((IMessageStorage)ComponentModel.Singleton.Resolve(typeof(IMessageStorage), true, false)).AddMessage(new OnlineCommandCategory(), new StandInMessage(Severity.Information, stText));
            else
                Console.WriteLine(stText);
        }
    }
}
