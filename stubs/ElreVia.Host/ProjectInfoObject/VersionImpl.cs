// Stand-in for the IDE's version value of the project information: a stored Version.
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ProjectInfoObject
{
    [TypeGuid("{5e8a2c14-7d3b-4f19-a0c6-2b9d8e1f4a37}")]
    [StorageVersion("3.3.0.0")]
    public class VersionImpl : GenericObject2, IVersion
    {
        [DefaultSerialization("Version")]
        [StorageVersion("3.3.0.0")]
        private string _stVersion = "0.0.0.0";

        public VersionImpl()
        {
        }

        public VersionImpl(Version version)
        {
            FromVersion(version);
        }

        public Version ToVersion() => Version.Parse(_stVersion);

        public void FromVersion(Version version) => _stVersion = version.ToString();

        public void FromString(string stVersion) => FromVersion(Version.Parse(stVersion.Trim()));

        public override string ToString() => _stVersion;
    }
}
