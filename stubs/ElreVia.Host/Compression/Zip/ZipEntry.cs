// Stand-in for the IDE's zip library (PELTELOR.ElreVia.Compression.Zip): one entry of a zip file,
// on System.IO.Compression.
using System;

namespace PELTELOR.ElreVia.Compression.Zip
{
    [Flags]
    public enum GeneralBitFlags
    {
        None = 0,
        UnicodeText = 0x0800
    }

    public class ZipEntry
    {
        public ZipEntry(string stName)
        {
            Name = stName;
        }

        public string Name { get; }
        public DateTime DateTime { get; set; } = DateTime.Now;
        public long Size { get; set; }
        public long Crc { get; set; }
        public GeneralBitFlags BitFlags { get; set; }
    }
}
