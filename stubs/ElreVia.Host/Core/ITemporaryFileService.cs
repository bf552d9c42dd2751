// Stand-in for the IDE's temporary file service (PELTELOR.ElreVia.Core): named folders below the
// process's temporary folder.
using System.IO;

namespace PELTELOR.ElreVia.Core
{
    public interface ITemporaryFileService
    {
        /// <summary>The folder of the name below the temporary folder; created if missing.</summary>
        string GetTempFolder(string stName);
    }

    public class TemporaryFileService : ITemporaryFileService
    {
        public string GetTempFolder(string stName)
        {
            string stFolder = Path.Combine(Path.GetTempPath(), "ElreVia", stName);
            Directory.CreateDirectory(stFolder);
            return stFolder;
        }
    }
}
