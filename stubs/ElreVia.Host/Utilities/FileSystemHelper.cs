// Stand-in for the IDE's file system helper (PELTELOR.ElreVia.Utilities).
using System.IO;

namespace PELTELOR.ElreVia.Utilities
{
    public static class FileSystemHelper
    {
        public static void CreateDirectoryIfNotExisting(string stPath)
        {
            if (!Directory.Exists(stPath))
                Directory.CreateDirectory(stPath);
        }
    }
}
