// Stand-in for the IDE's FDT (field device tool) integration: whether an external device object
// supports a feature ("True"/"False"). No implementation is registered here.
using System;

namespace PELTELOR.ElreVia.FdtIntegration
{
    public enum FdtFeature
    {
        Export
    }

    public interface IFdtIntegration3
    {
        string CheckFdtFeatureSupport(FdtFeature feature, Guid objectGuid, bool bRecursive, object context);
    }
}
