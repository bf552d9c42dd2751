// Stand-in for the installer integration's provider of the types an object needs beyond its own
// (ELREVIA.InstallerIntegration). No provider is registered here.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;

namespace ELREVIA.InstallerIntegration
{
    public interface IRequiredTypeGuidProvider
    {
        IEnumerable<Guid> GetRequiredTypeGuids(IObject obj);
    }
}
