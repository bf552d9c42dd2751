namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// The backup capability of a device.
    /// </summary>
    public enum BackupAndRestoreMode
    {
        NotSupported,
        SimpleBackup,
        AppOnly,
        FwOnly,
        AppAndFw
    }
}
