// Stand-in for the IDE's file helper for long paths (PELTELOR.ElreVia.Utilities).
using System.IO;

namespace PELTELOR.ElreVia.Utilities
{
    public static class LongPathFile
    {
        /// <summary>Opens a temporary file for reading and writing; it is deleted when closed.</summary>
        public static AuthFileStream OpenTempFile(string stPath, int nBufferSize)
            => new AuthFileStream(stPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, nBufferSize, FileOptions.DeleteOnClose);
    }
}
