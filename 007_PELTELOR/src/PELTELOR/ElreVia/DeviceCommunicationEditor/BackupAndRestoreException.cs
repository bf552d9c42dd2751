using System;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// A backup or restore that cannot go on; the message is shown to the user.
    /// </summary>
    public class BackupAndRestoreException : Exception
    {
        public BackupAndRestoreException(string stMessage)
            : base(stMessage)
        {
        }
    }
}
