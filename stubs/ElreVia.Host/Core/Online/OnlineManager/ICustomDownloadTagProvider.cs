// Stand-in for the IDE's provider of vendor tags sent with a download
// (PELTELOR.ElreVia.Core.Online.OnlineManager); declaration only.
using System;

namespace PELTELOR.ElreVia.Core.Online.OnlineManager
{
    public interface ICustomDownloadTagProvider
    {
        int VendorSpecificTagID { get; }
        void GetCustomDownloadTag(IComplexNodeWriter node, int nLastSuccessfulTagIndex, Guid guidApplication, bool bOnlineChange, ref bool bNoMoreItems);
        void SetDownloadResult(ushort usResult);
    }
}
