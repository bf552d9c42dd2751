// Stand-in for the installer integration's service of required add-ons: the add-ons that types of
// a project need (ELREVIA.InstallerIntegration.RequiredAddOns). No service is registered here.
using System;
using System.Collections.Generic;

namespace ELREVIA.InstallerIntegration.RequiredAddOns
{
    public interface IRequiredAddOn
    {
    }

    public interface IRequiredAddOnsService
    {
        IRequiredAddOn[] RequiredAddOns { get; }
        void EnqueueExternalTypes(IEnumerable<Guid> typeGuids, int nProjectHandle, Guid scope);
        void DequeueExternalTypes(int nProjectHandle, Guid scope);
    }
}
