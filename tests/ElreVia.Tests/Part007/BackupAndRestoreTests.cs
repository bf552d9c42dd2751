/*
 * Tests of backing up and restoring a device's files under $PlcLogic$ through the backup and
 * restore service, its page control and the host's --backup and --restore options. Every test
 * starts from a project with one device "PLC", whose StandInDevice "local" is reset and seeded
 * with three files. The service is invoked on that online device each time it is resolved.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ELREVIA.Online.Services;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceCommunicationEditor;
using Xunit;

namespace ElreVia.Tests.Part007
{
    /// <summary>Backup of the stand-in device's files under $PlcLogic$ into a .tbf, and restore of it.</summary>
    public class BackupAndRestoreTests : Part022.ProjectTestBase
    {
        /// <summary>
        /// The online device of "PLC" in the project the constructor creates, used to invoke the
        /// service.
        /// </summary>
        private readonly IOnlineDevice11 _online;

        public BackupAndRestoreTests()
        {
            // StandInDevice state persists between tests, so it is reset here before seeding and
            // again in Dispose.
            StandInDevice.Reset();
            StandInDevice.DefaultUsers.Clear();
            var (rc, _, error) = RunHost("--project", PathOf("p.project"), "--add", "Device", "", "PLC", "--list-objects");
            Assert.True(rc == 0, error);
            IProject project = Engine.Instance.Projects.PrimaryProject;
            Device.Files["$PlcLogic$/App/App.app"] = Encoding.ASCII.GetBytes("code");
            Device.Files["$PlcLogic$/App/App.crc"] = new byte[] { 1, 2, 3, 4 };
            Device.Files["$PlcLogic$/readme.txt"] = Encoding.ASCII.GetBytes("hello");
            var manager = (IOnlineManager)ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, false);
            _online = (IOnlineDevice11)manager.GetOnlineDevice(Find(project, "PLC"));
        }

        public override void Dispose()
        {
            StandInDevice.Reset();
            base.Dispose();
        }

        private static StandInDevice Device => StandInDevice.Get("local");

        private IBackupAndRestoreService Service()
        {
            var service = (IBackupAndRestoreService)ComponentModel.Singleton.Resolve(typeof(IBackupAndRestoreService), false, false);
            service.Invoke(_online, true);
            return service;
        }

        private string Backup()
        {
            IBackupAndRestoreService service = Service();
            IBackupAndRestoreInformation info = service.ReadBackupInformationFromDeviceNoUI();
            Assert.Equal(BackupAndRestoreMode.SimpleBackup, info.Mode);
            // The backup information lists the three seeded files, sorted by path.
            Assert.Equal(new[] { "$PlcLogic$/App/App.app", "$PlcLogic$/App/App.crc", "$PlcLogic$/readme.txt" }, info.FileEntries.Select(e => e.Path));
            string stFile = PathOf("plc.tbf");
            // The backup is written to plc.tbf in the test folder, and later tests read it back or
            // change a copy of it.
            service.StartCreatingBackupFileNoUI(info, stFile);
            return stFile;
        }

        [Fact]
        public void BackupWritesTheDeviceFilesAndItsIdentityIntoTheTbf()
        {
            string stFile = Backup();

            IBackupAndRestoreInformation read = Service().GetInformationFromBackupFile(stFile);
            Assert.Equal(Device.DeviceType, read.DeviceIdentification.Type);
            Assert.Equal(Device.DeviceId, read.DeviceIdentification.Id);
            Assert.Equal(Device.DeviceVersion, read.DeviceIdentification.Version);
            Assert.Equal(BackupAndRestoreMode.SimpleBackup, read.Mode);
            // The sizes are the byte counts of the seeded files: "code" has 4 bytes, the CRC array
            // 4, and "hello" 5.
            Assert.Equal(new long[] { 4, 4, 5 }, read.FileEntries.Select(e => e.FileSize));
            Assert.Equal(new[] { "save 2", "save 0", "save 1" }, Device.RetainRequests);
        }

        [Fact]
        public void BackupOfADeviceWithoutFilesSaysThereAreNone()
        {
            Device.Files.Clear();
            var (rc, _, error) = RunHost("--project", PathOf("p.project"), "--backup", "PLC", PathOf("empty.tbf"));
            // With no files on the device, the host exits with 1 and writes the no-files message
            // to its error output.
            Assert.Equal(1, rc);
            Assert.Contains(Strings.BackupAndRestore_NoFilesToBackup, error);
        }

        [Fact]
        public void RestorePutsTheFilesBackAndSetsTheBootApplication()
        {
            string stFile = Backup();
            Device.Files.Clear();
            Device.Files["$PlcLogic$/other.txt"] = new byte[1];

            IBackupAndRestoreService service = Service();
            // The restore is given the information read back from the .tbf file, not the
            // information used to create it.
            service.StartRestoreToDeviceNoUI(false, true, service.GetInformationFromBackupFile(stFile));

            Assert.Equal(1, Device.ResetOrigins);
            // The device reset happens once, and other.txt, which is not in the backup, is gone;
            // only the three backed-up files remain.
            Assert.Equal(new[] { "$PlcLogic$/App/App.app", "$PlcLogic$/App/App.crc", "$PlcLogic$/readme.txt" }, Device.Files.Keys);
            Assert.Equal("hello", Encoding.ASCII.GetString(Device.Files["$PlcLogic$/readme.txt"]));
            Assert.Contains("restore App", Device.RetainRequests);
            // After the restore, App is set as the boot application under CmpApp/Application.1.
            Assert.Equal("App", Device.Config["CmpApp/Application.1"]);
        }

        [Fact]
        public void FilesLargerThanAFrameGoBothWays()
        {
            // The file is three times the communication buffer size, so it has to be sent in more
            // than one frame in each direction. i % 251 keeps each value within a byte and makes
            // the content change from one frame to the next.
            byte[] code = Enumerable.Range(0, 3 * Device.CommunicationBufferSize).Select(i => (byte)(i % 251)).ToArray();
            Device.Files["$PlcLogic$/App/App.app"] = code;
            string stFile = Backup();
            Device.Files.Clear();

            IBackupAndRestoreService service = Service();
            service.StartRestoreToDeviceNoUI(false, true, service.GetInformationFromBackupFile(stFile));
            Assert.Equal(code, Device.Files["$PlcLogic$/App/App.app"]);
        }

        [Fact]
        public void BackupPageRefusesABackupOfAnotherDeviceType()
        {
            var service = (BackupAndRestoreService)ComponentModel.Singleton.Resolve(typeof(IBackupAndRestoreService), false, false);
            service.Invoke(_online, false);
            var page = (BackupAndRestoreControl)service.Control;
            string stFile = PathOf("page.tbf");
            // The page writes the backup itself here, so the page's Backup is tested as well as
            // its Restore.
            Assert.True(page.Backup(stFile));
            string stOther = OfAnotherDeviceType(stFile);
            Device.Files.Clear();

            TextWriter saved = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.False(page.Restore(stOther));
            }
            finally
            {
                Console.SetOut(saved);
            }
            // The refused restore reports on the console and leaves the device's files untouched;
            // the unchanged backup then restores all three files and lists them on the page.
            Assert.Contains(Strings.BackupAndRestore_InvalidDeviceIdent, output.ToString());
            Assert.Empty(Device.Files);
            Assert.True(page.Restore(stFile));
            Assert.Equal(3, Device.Files.Count);
            Assert.Equal(3, page.Files.Items.Count);
        }

        /// <summary>A copy of the backup file that says it was made for another device type.</summary>
        private string OfAnotherDeviceType(string stFile)
        {
            string stOther = PathOf("other.tbf");
            File.Copy(stFile, stOther);
            // The archive is opened in update mode, so meta.info can be replaced without rewriting
            // the other entries.
            using (var zip = new ZipArchive(File.Open(stOther, FileMode.Open), ZipArchiveMode.Update))
            {
                ZipArchiveEntry meta = zip.GetEntry("meta.info");
                string[] lines;
                using (var reader = new StreamReader(meta.Open()))
                    lines = reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                // The first line of meta.info carries the device type, and adding 1 makes it
                // differ from this device's type.
                lines[0] = "DEVICE_TYPE=" + (Device.DeviceType + 1);
                // A new entry is written instead of overwriting the old one's stream, so no bytes
                // of the old text are left behind when the new text is shorter.
                meta.Delete();
                using (var writer = new StreamWriter(zip.CreateEntry("meta.info").Open()))
                    writer.Write(string.Join(Environment.NewLine, lines));
            }
            return stOther;
        }

        [Fact]
        public void RestoreOptionRefusesABackupOfAnotherDeviceTypeAndOpensNoWindow()
        {
            string stFile = Backup();
            Device.Files.Clear();
            var (rc, _, error) = RunHost("--restore", "PLC", OfAnotherDeviceType(stFile));
            Assert.Equal(1, rc);
            Assert.Contains(Strings.BackupAndRestore_InvalidDeviceIdent, error);
            Assert.Empty(Device.Files);
            // A refused restore does not reset the device, so a wrong file leaves the device as it
            // was.
            Assert.Equal(0, Device.ResetOrigins);
            // a batch option: the program ends after it
            Assert.Equal(0, RunHost("--restore", "PLC", stFile).Item1);
            Assert.Equal(3, Device.Files.Count);
        }

        [Fact]
        public void BackupOptionLogsInWithTheCredentials()
        {
            Device.Users["admin"] = "secret";
            try
            {
                // The credentials must come before --backup; the test only checks that logging in
                // as admin with that password lets the backup finish with exit code 0.
                var (rc, _, error) = RunHost("--credentials", "admin", "secret", "--backup", "PLC", PathOf("b.tbf"));
                Assert.True(rc == 0, error);
            }
            finally
            {
                // UserName is cleared so that later tests do not log in with this user.
                PELTELOR.ElreVia.OnlineCommands.OnlineCommandBase.UserName = null;
            }
        }

        [Fact]
        public void BrokenBackupFileIsRefused()
        {
            // A file that is not a zip archive is refused with BackupAndRestoreException, whose
            // message is Strings.FileNotValid.
            File.WriteAllText(PathOf("bad.tbf"), "no zip");
            var e = Assert.Throws<BackupAndRestoreException>(() => Service().GetInformationFromBackupFile(PathOf("bad.tbf")));
            Assert.Equal(Strings.FileNotValid, e.Message);
        }
    }
}
