// Stand-in for the IDE's zip library (PELTELOR.ElreVia.Compression.Zip): reads a zip file, on
// System.IO.Compression; the entries are read when it is opened.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace PELTELOR.ElreVia.Compression.Zip
{
    public class ZipFile
    {
        private readonly ZipArchive _archive;
        private readonly Dictionary<string, ZipEntry> _entries = new Dictionary<string, ZipEntry>();

        public ZipFile(Stream stream)
        {
            _archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
            foreach (ZipArchiveEntry entry in _archive.Entries)
                _entries[entry.FullName] = new ZipEntry(entry.FullName) { Size = entry.Length, DateTime = entry.LastWriteTime.DateTime };
        }

        /// <summary>The entry of that name, or null.</summary>
        public ZipEntry GetEntry(string stName)
        {
            _entries.TryGetValue(stName, out ZipEntry entry);
            return entry;
        }

        public Stream GetInputStream(ZipEntry entry) => _archive.GetEntry(entry.Name).Open();
    }
}
