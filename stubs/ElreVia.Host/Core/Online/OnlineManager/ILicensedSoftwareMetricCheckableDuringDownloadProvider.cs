// Stand-in for the IDE's licence metrics reported with an online change
// (PELTELOR.ElreVia.Core.Online.OnlineManager); declaration only.
using System;

namespace PELTELOR.ElreVia.Core.Online.OnlineManager
{
    public interface ILicensedSoftwareMetricCheckableDuringDownloadProvider
    {
        ILicensedSoftwareMetricCheckableDuringDownload GetMetricForApplication(int nProjectHandle, Guid guidApplication);
    }

    public interface ILicensedSoftwareMetricCheckableDuringDownload
    {
        uint ProductCode { get; }
        long Value { get; }
        uint ConversionFactor { get; }
    }
}
