// Stand-in for the IDE's provider of the code state of the project
// (PELTELOR.ElreVia.Core.Online.OnlineManager); declaration only.
using System;

namespace PELTELOR.ElreVia.Core.Online.OnlineManager
{
    public interface IOnlineCodeStateProvider2
    {
        DateTime GetLastModificationTime();
    }
}
