// Stand-in for the IDE's provider of licensed-software metrics (PELTELOR.ElreVia.LicenseManagement):
// it measures, per device of a project, how much of a licensed feature the project uses.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LicenseManagement
{
    public interface ILicensedSoftwareMetricProvider : IDisplayableLicensedSoftwareMetricsItem
    {
        void Initialize(int iProjectHandle, Guid gdDevice);
        ILicensedSoftwareMetricsCategory Category { get; }
        bool Available { get; }
        IEnumerable<ILicensedSoftwareMetric> Metrics { get; }
        IEnumerable<Type> RelevantObjectTypes { get; }
        bool IsRelevantObject(int nProjectHandle, Guid gdObject, Guid gdDevice);
        ILicensedSoftwareMetricProvider Duplicate();
        bool ObjectAdded(Guid gdObject, Guid gdParentObject);
        bool ObjectRemoved(Guid gdObject);
        bool ObjectRenamed(Guid gdObject);
        void CodeChanged(Guid gdApplication, bool bClean);
        uint ProductCode { get; }
        string UnitLicenseLimit { get; }
        double ConversionFactor { get; }
        string GetMetricSizeToolTipText(bool bChildNode);
    }

    public interface ILicensedSoftwareMetricProvider2 : ILicensedSoftwareMetricProvider
    {
        void Initialize(bool firstCall);
        bool SupportsObjectModified { get; }
        bool ObjectModified(Guid gdObject);
    }
}
