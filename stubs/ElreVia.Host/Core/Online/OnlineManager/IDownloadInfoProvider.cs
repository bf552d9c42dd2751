// Stand-in for the IDE's provider of the download information of an application
// (PELTELOR.ElreVia.Core.Online.OnlineManager); declaration only.
using System;

namespace PELTELOR.ElreVia.Core.Online.OnlineManager
{
    public interface IDownloadInfoProvider
    {
        /// <summary>The download information of the application's current code, or null.</summary>
        IDownloadInfo GetDownloadInfo(Guid guidApplication);
        /// <summary>The download information for a boot project written offline, or null.</summary>
        IDownloadInfo GetOfflineBootProjectInfo(Guid guidApplication);
    }
}
