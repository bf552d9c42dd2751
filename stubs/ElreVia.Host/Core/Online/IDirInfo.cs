// Stand-in for the IDE's entry of a device directory listing (PELTELOR.ElreVia.Core.Online).
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    [Flags]
    public enum AdditonalDirInfoFlags : uint
    {
        None = 0,
        BackupDirectory = 1
    }

    public interface IDirInfo
    {
        string Name { get; }
        /// <summary>0 a file, 2 a directory.</summary>
        uint Flag { get; }
        string GetFileSize();
    }

    public interface IDirInfo2 : IDirInfo
    {
        AdditonalDirInfoFlags AdditionalDirInfoFlags { get; }
    }

    public interface IDirInfo3 : IDirInfo2
    {
        long Size { get; }
    }
}
