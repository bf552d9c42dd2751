using System;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// How a backed up file is restored.
    /// </summary>
    [Flags]
    public enum BackupAndRestoreFlags
    {
        None = 0,
        ApplyFilesMandatory = 1,
        StopApplication = 2
    }
}
