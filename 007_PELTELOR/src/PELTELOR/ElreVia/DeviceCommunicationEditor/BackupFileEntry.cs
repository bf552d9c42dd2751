using System;
using System.IO;
using System.Xml.Serialization;


namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// Object for one file entry within the backup file
    /// </summary>
    public class BackupFileEntry : IBackupFileEntry
    {
        #region privat members

        private string _stComponent;
        private long _nFileSize;
        private BackupAndRestoreFlags _flags;
        private string _stPath;

        #endregion

        #region constructor
        /// <summary>
        /// Creates a new instance of <see cref="IBackupFileEntry"/>.
        /// </summary>
        public BackupFileEntry()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="IBackupFileEntry"/> with given parameter.
        /// </summary>
        public BackupFileEntry(string stComponent, string stPath, long nFileSize, BackupAndRestoreFlags flags)
        {
            // Fields are stored as passed; no path normalisation or size check happens here.
            _stPath = stPath;
            _nFileSize = nFileSize;
            _flags = flags;
            _stComponent = stComponent;
        }
        #endregion

        #region public property

        /// <summary>
        /// Gets or sets name of the component.
        /// </summary>
        public string Component
        {
            // Component, path and size stay null or zero when the parameterless constructor is
            // used, which XML deserialization needs before filling the properties.
            get { return _stComponent; }
            set { _stComponent = value; }
        }

        /// <summary>
        /// Gets or sets size of the file.
        /// </summary>
        public long FileSize
        {
            get { return _nFileSize; }
            set { _nFileSize = value; }
        }

        /// <summary>
        /// Flags for backup and restore
        /// </summary>
        public BackupAndRestoreFlags Flags
        {
            get { return _flags; }
            set { _flags = value; }
        }

        /// <summary>
        /// Gets or sets path of the file on target.
        /// </summary>
        public string Path
        {
            // Path may use '/' separators; GetValidBootApplications converts them to '\' before
            // taking the file name.
            get { return _stPath; }
            set { _stPath = value; }
        }

        #endregion

    }
}
