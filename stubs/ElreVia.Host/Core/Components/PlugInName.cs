// Stand-in for the IDE's plug-in name (PELTELOR.ElreVia.Core.Components): guid and version of an
// installed plug-in; equal when both are.
using System;

namespace PELTELOR.ElreVia.Core.Components
{
    public sealed class PlugInName : IEquatable<PlugInName>
    {
        public PlugInName(Guid guid, Version version)
        {
            Guid = guid;
            Version = version;
        }

        public Guid Guid { get; }

        public Version Version { get; }

        public bool Equals(PlugInName other) => other != null && Guid == other.Guid && Equals(Version, other.Version);

        public override bool Equals(object obj) => Equals(obj as PlugInName);

        public override int GetHashCode() => Guid.GetHashCode() ^ (Version?.GetHashCode() ?? 0);
    }
}
