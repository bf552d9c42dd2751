// Stand-in for the IDE's long path helper (PELTELOR.ElreVia.Utilities): plain System.IO.Path.
using System;
using System.IO;

namespace PELTELOR.ElreVia.Utilities
{
    public static class LongPath
    {
        [Obsolete]
        public static string GetExtension(string path) => Path.GetExtension(path);
    }
}
