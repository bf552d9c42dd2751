/*
 * Mutable holder for one backup's metadata, exposed through IBackupAndRestoreInformation: mode,
 * device identification, comment, file name and file entries. Comment and file name start as empty
 * strings and the entry list starts empty, while mode and identification keep their defaults until
 * they are set. FileEntries has no setter; SetFileEntries stores the caller's list reference
 * without copying it, so later changes to that list are visible here.
 */
using System.Collections.Generic;

using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    internal class BackupAndRestoreInformation : IBackupAndRestoreInformation
    {
        #region private member

        private BackupAndRestoreMode _mode;
        private string _stComment = string.Empty;
        private IDeviceIdentification _deviceident;
        private IList<IBackupFileEntry> _fileEntries = new LList<IBackupFileEntry>();
        private string _stFileName = string.Empty;

        #endregion

        #region constructor

        public BackupAndRestoreInformation()
        {
        }

        #endregion

        #region public property

        public BackupAndRestoreMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public IDeviceIdentification DeviceIdentification
        {
            get { return _deviceident; }
            set { _deviceident = value; }
        }

        public IList<IBackupFileEntry> FileEntries
        {
            get { return _fileEntries; }
        }

        public string Comment
        {
            get { return _stComment; }
            set { _stComment = value; }
        }

        public string FileName
        {
            get { return _stFileName; }
            set { _stFileName = value; }
        }

        #endregion

        #region Internal methods

        public void SetFileEntries(IList<IBackupFileEntry> fileEntries)
        {
            _fileEntries = fileEntries;
        }

        #endregion
    }
}
