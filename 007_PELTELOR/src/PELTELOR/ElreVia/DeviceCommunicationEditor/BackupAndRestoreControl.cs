/*
 * A device editor page with two buttons and a file list. Each button opens a file dialog and, on
 * OK, runs a backup into the chosen file or a restore from it through the shared
 * BackupAndRestoreService. A backup reads the backup information from the device, then starts and
 * ends the file creation. A restore reads the information from the file and checks the connected
 * device's identity before it starts and ends the restore. Either way, success lists the backup's
 * file entries, and any exception ends the operation as failed, shows its message and returns
 * false.
 */
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// The backup and restore page of the device editor: a backup of the device's files into a
    /// .tbf chosen by the user, and the restore of a .tbf made for a device of the same type.
    /// </summary>
    internal class BackupAndRestoreControl : UserControl
    {
        private readonly IOnlineDevice11 _online;
        private readonly BackupAndRestoreService _service;
        private readonly Button _btnBackup = new Button { Text = "Backup...", Dock = DockStyle.Top };
        private readonly Button _btnRestore = new Button { Text = "Restore...", Dock = DockStyle.Top };
        private readonly ListBox _lbFiles = new ListBox { Dock = DockStyle.Fill };

        internal BackupAndRestoreControl(IOnlineDevice11 online, bool bEnabled, BackupAndRestoreService service)
        {
            _online = online;
            _service = service;
            Enabled = bEnabled;
            // WinForms docks the last added control first, so Backup sits at the very top, Restore
            // below it, and the list fills the remaining space.
            Controls.Add(_lbFiles);
            Controls.Add(_btnRestore);
            Controls.Add(_btnBackup);
            _btnBackup.Click += (s, e) => AskAndRun(new SaveFileDialog(), Backup);
            _btnRestore.Click += (s, e) => AskAndRun(new OpenFileDialog(), Restore);
        }

        /// <summary>The files of the last backup or restore.</summary>
        internal ListBox Files => _lbFiles;

        private void AskAndRun(FileDialog dialog, Func<string, bool> action)
        {
            // Each click passes a fresh dialog, and this using disposes it once the dialog closes.
            using (dialog)
            {
                dialog.Filter = BRHelper.BACKUP_FILE_FILTER;
                dialog.DefaultExt = BRHelper.BACKUP_FILE_EXTENSION;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    action(dialog.FileName);
            }
        }

        /// <summary>Backs the device's files up into the file; false (with a message) on failure.</summary>
        internal bool Backup(string stPathAndFileName)
        {
            try
            {
                IBackupAndRestoreInformation info = _service.ReadBackupInformationFromDevice();
                _service.StartCreatingBackupFile(info, stPathAndFileName, null);
                _service.EndCreatingBackupFile(false);
                Show(info);
                return true;
            }
            catch (Exception ex)
            {
                // Passing true ends the file creation as failed, whichever step threw.
                _service.EndCreatingBackupFile(true);
                APEnvironment.MessageService.Error(ex.Message, "BackupFailed");
                return false;
            }
        }

        /// <summary>Restores the file to the device unless it was made for another device type; false (with a message) otherwise.</summary>
        internal bool Restore(string stPathAndFileName)
        {
            try
            {
                IBackupAndRestoreInformation info = _service.GetInformationFromBackupFile(stPathAndFileName);
                // A new object serves as the key, pairing this SharedConnect with the
                // SharedDisconnect below.
                object key = new object();
                IDeviceIdentification target;
                _online.SharedConnect(key);
                try
                {
                    target = _online.GetTargetIdent(out string stName, out string stVendor, out string stVersion);
                }
                finally
                {
                    // The disconnect runs in finally, so the shared connection is released even
                    // when reading the identification throws.
                    _online.SharedDisconnect(key);
                }
                // Both Type and Id must match, and a null target is rejected as well. The
                // exception lands in the catch below, which ends the restore as failed and shows
                // the message.
                if (target == null || info.DeviceIdentification.Type != target.Type || info.DeviceIdentification.Id != target.Id)
                    throw new BackupAndRestoreException(Strings.BackupAndRestore_InvalidDeviceIdent);
                _service.StartRestoreToDevice(false, true, info, null, out string stActivatedApps);
                _service.EndRestoreToDevice(false);
                Show(info);
                return true;
            }
            catch (Exception ex)
            {
                _service.EndRestoreToDevice(true);
                APEnvironment.MessageService.Error(ex.Message, "RestoreFailed");
                return false;
            }
        }

        private void Show(IBackupAndRestoreInformation info)
        {
            // Clearing first keeps the list to the files of the latest backup or restore only.
            _lbFiles.Items.Clear();
            foreach (IBackupFileEntry entry in info.FileEntries)
                _lbFiles.Items.Add(entry.Path + " (" + BRHelper.GetWellFormattedFileSize(entry.FileSize) + ")");
        }

        internal void Shutdown()
        {
        }
    }
}
