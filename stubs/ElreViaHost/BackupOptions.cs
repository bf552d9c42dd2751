// Stand-in host program: backup and restore of a device's files (part 007's IBackupAndRestoreService),
// as the device editor's backup page calls it, without a user interface:
//   --device-file DEVICE DEVICEPATH HOSTFILE  puts a file on the stand-in device of the device object DEVICE;
//   --backup DEVICE FILE    backs the files under $PlcLogic$ up into the .tbf FILE and prints its metadata;
//   --restore DEVICE FILE   restores the .tbf FILE to the device, unless it was made for another device type.
// Both log in to the device with --credentials.
// They are batch options: no window opens after them.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.OnlineCommands;

namespace PELTELOR.ElreVia.HostProgram
{
    public class DeviceFileOption : HostOption
    {
        public override string Name => "--device-file";
        public override string Help => "--device-file DEVICE DEVICEPATH HOSTFILE";
        public override int ArgumentCount => 3;
        public override int Order => 340;
        public override bool Batch => true;

        public override int Run(string[] arguments)
        {
            IProject project = Engine.Instance.Projects.PrimaryProject;
            Guid guid = Projects.FindObject(project.Handle, arguments[0]);
            var device = (IDeviceObject)Projects.ObjectManager.GetObjectToRead(project.Handle, guid).Object;
            StandInDevice.Get(device.CommunicationAddress).Files[arguments[1]] = File.ReadAllBytes(arguments[2]);
            return 0;
        }
    }

    public class BackupOption : HostOption
    {
        public override string Name => "--backup";
        public override string Help => "--backup DEVICE FILE";
        public override int ArgumentCount => 2;
        public override int Order => 350;
        public override bool Batch => true;

        public override int Run(string[] arguments) => Projects.Guarded(() =>
        {
            object service = BackupService.Create(arguments[0], out Type type);
            object info = type.GetMethod("ReadBackupInformationFromDeviceNoUI").Invoke(service, null);
            type.GetMethod("StartCreatingBackupFileNoUI").Invoke(service, new[] { info, arguments[1] });
            type.GetMethod("EndCreatingBackupFileNoUI").Invoke(service, new object[] { false });
            BackupService.Print(type.GetMethod("GetInformationFromBackupFile").Invoke(service, new object[] { arguments[1] }));
        });
    }

    public class RestoreOption : HostOption
    {
        public override string Name => "--restore";
        public override string Help => "--restore DEVICE FILE";
        public override int ArgumentCount => 2;
        public override int Order => 360;
        public override bool Batch => true;

        public override int Run(string[] arguments) => Projects.Guarded(() =>
        {
            object service = BackupService.Create(arguments[0], out Type type);
            object info = type.GetMethod("GetInformationFromBackupFile").Invoke(service, new object[] { arguments[1] });
            // as the device editor's page: a backup for another device type is refused
            var id = (IDeviceIdentification)info.GetType().GetInterfaces().First(i => i.Name == "IBackupAndRestoreInformation").GetProperty("DeviceIdentification").GetValue(info);
            IDeviceIdentification target = BackupService.TargetIdent(arguments[0]);
            if (target == null || id.Type != target.Type || id.Id != target.Id)
                throw new InvalidOperationException(Engine.Instance.ResourceManager.GetString(type.Assembly.GetType("PELTELOR.ElreVia.DeviceCommunicationEditor.Strings"), "BackupAndRestore_InvalidDeviceIdent"));
            type.GetMethod("StartRestoreToDeviceNoUI").Invoke(service, new[] { false, true, info });
            type.GetMethod("EndRestoreToDeviceNoUI").Invoke(service, new object[] { false });
            Console.WriteLine("Restored " + arguments[1]);
        });
    }

    internal static class BackupService
    {
        /// <summary>The service, invoked without a user interface on the online device of the device object.</summary>
        internal static object Create(string stDevice, out Type type)
        {
            type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("PELTELOR.ElreVia.DeviceCommunicationEditor.IBackupAndRestoreService")).First(t => t != null);
            object online = OnlineDevice(stDevice);
            object service = ComponentModel.Singleton.Resolve(type, false, false);
            type.GetMethod("Invoke").Invoke(service, new[] { online, true });
            return service;
        }

        private static IOnlineDevice11 OnlineDevice(string stDevice)
        {
            IProject project = Engine.Instance.Projects.PrimaryProject;
            var manager = (IOnlineManager)ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, false);
            var online = (IOnlineDevice11)manager.GetOnlineDevice(Projects.FindObject(project.Handle, stDevice));
            OnlineCommandBase.SetCredentials(online);
            return online;
        }

        /// <summary>The identification the device reports.</summary>
        internal static IDeviceIdentification TargetIdent(string stDevice)
        {
            IOnlineDevice11 online = OnlineDevice(stDevice);
            object key = new object();
            online.SharedConnect(key);
            try
            {
                return online.GetTargetIdent(out _, out _, out _);
            }
            finally
            {
                online.SharedDisconnect(key);
            }
        }

        internal static void Print(object info)
        {
            Type type = info.GetType().GetInterfaces().First(i => i.Name == "IBackupAndRestoreInformation");
            var id = (IDeviceIdentification)type.GetProperty("DeviceIdentification").GetValue(info);
            Console.WriteLine("Mode: " + type.GetProperty("Mode").GetValue(info));
            Console.WriteLine("Device: type " + id.Type + ", id " + id.Id + ", version " + id.Version);
            foreach (object entry in (IEnumerable)type.GetProperty("FileEntries").GetValue(info))
                Console.WriteLine(entry.GetType().GetProperty("Path").GetValue(entry) + " (" + entry.GetType().GetProperty("FileSize").GetValue(entry) + " bytes)");
        }
    }
}
