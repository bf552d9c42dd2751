namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// The moment at which the device is asked to save the retain variables.
    /// </summary>
    public enum RetainState
    {
        BeforeFileTransfer,
        AfterFileTransfer,
        BeforeGetDirInfo
    }
}
