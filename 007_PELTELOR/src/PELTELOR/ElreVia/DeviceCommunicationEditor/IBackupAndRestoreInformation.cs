using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Device;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// The metadata of one backup: mode, device, file entries, comment and backup file name.
    /// </summary>
    public interface IBackupAndRestoreInformation
    {
        BackupAndRestoreMode Mode { get; set; }
        IDeviceIdentification DeviceIdentification { get; set; }
        IList<IBackupFileEntry> FileEntries { get; }
        string Comment { get; set; }
        string FileName { get; set; }
    }
}
