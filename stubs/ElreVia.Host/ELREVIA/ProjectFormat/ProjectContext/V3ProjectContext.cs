// Stand-in for the IDE's project context of a V3 project file (ELREVIA.ProjectFormat): a stream
// and its name (the file path).
using System;
using System.IO;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;

namespace ELREVIA.ProjectFormat.ProjectContext
{
    public class V3ProjectContext : IV3ProjectContext, IDisposable
    {
        public V3ProjectContext(Stream stream, string stStreamName, IProfileInformation profileInformation)
        {
            Stream = stream;
            StreamName = stStreamName;
            ProfileInformation = profileInformation;
        }

        public Stream Stream { get; }
        public string StreamName { get; }
        public IProfileInformation ProfileInformation { get; }
        public Profile Profile { get; set; }
        public string ProfileName { get; set; }
        public IProfileInformation ExtractProfileInfo() => ProfileInformation;
        public void Dispose() => Stream?.Dispose();
    }
}
