// Stand-in for the IDE's profile (PELTELOR.ElreVia.Core): a named set of plug-in versions. Here it
// lists the type guids its plug-ins do not know; the archive writer refuses to store those for it.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core
{
    public class Profile
    {
        public Profile(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        /// <summary>The profile the program runs with.</summary>
        public static Profile Current { get; set; } = new Profile("ElreVia");

        public string Name { get; }

        public ISet<Guid> UnknownTypeGuids { get; } = new HashSet<Guid>();

        public IDictionary<Guid, VersionConstraint> PlugInVersions { get; } = new Dictionary<Guid, VersionConstraint>();

        public bool KnowsType(Guid typeGuid) => !UnknownTypeGuids.Contains(typeGuid);

        public VersionConstraint GetVersionConstraint(Guid plugInGuid)
            => PlugInVersions.TryGetValue(plugInGuid, out VersionConstraint vc) ? vc : null;

        /// <summary>The profile of a profile file; the stand-in knows profiles by name only (the file's name).</summary>
        public static Profile FromFile(string stPath) => new Profile(System.IO.Path.GetFileNameWithoutExtension(stPath));

        public override bool Equals(object obj) => obj is Profile p && p.Name == Name;

        public override int GetHashCode() => Name.GetHashCode();
    }
}
