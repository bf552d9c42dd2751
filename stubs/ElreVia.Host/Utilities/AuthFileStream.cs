// Stand-in for the IDE's file stream (PELTELOR.ElreVia.Utilities.AuthFileStream): a plain FileStream.
using System.IO;

namespace PELTELOR.ElreVia.Utilities
{
    public class AuthFileStream : FileStream
    {
        public AuthFileStream(string path, FileMode mode) : base(path, mode) { }

        public AuthFileStream(string path, FileMode mode, FileAccess access) : base(path, mode, access) { }
        public AuthFileStream(string path, FileMode mode, FileAccess access, FileShare share, bool bSequentialAccess)
            : base(path, mode, access, share, 4096, bSequentialAccess ? FileOptions.SequentialScan : FileOptions.None) { }

        public AuthFileStream(string path, FileMode mode, FileAccess access, FileShare share, int nBufferSize, FileOptions options)
            : base(path, mode, access, share, nBufferSize, options) { }
    }
}
