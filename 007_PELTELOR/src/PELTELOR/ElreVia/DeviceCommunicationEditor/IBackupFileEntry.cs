namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// One file of a backup.
    /// </summary>
    public interface IBackupFileEntry
    {
        string Component { get; set; }
        string Path { get; set; }
        long FileSize { get; set; }
        BackupAndRestoreFlags Flags { get; set; }
    }
}
