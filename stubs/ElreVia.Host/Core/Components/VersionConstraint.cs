// Stand-in for the IDE's plug-in version constraints (PELTELOR.ElreVia.Core.Components).
using System;

namespace PELTELOR.ElreVia.Core.Components
{
    public abstract class VersionConstraint
    {
    }

    public class ExactVersionConstraint : VersionConstraint
    {
        public ExactVersionConstraint(Version version) { Version = version; }
        public Version Version { get; }
    }
}
