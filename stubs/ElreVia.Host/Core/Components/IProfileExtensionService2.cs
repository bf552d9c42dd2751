// Stand-in for the IDE's profile extension service: which plug-ins would bring the types a profile
// lacks. No implementation is registered here.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Components
{
    public interface IProfileExtensionService2
    {
        IEnumerable<MissingTypeInformation2> GetMissingTypeInformation(IEnumerable<Guid> missingTypes);
    }
}
