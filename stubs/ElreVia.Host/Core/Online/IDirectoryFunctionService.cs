// Stand-in for the IDE's directory service of a device (PELTELOR.ElreVia.Core.Online); declaration only.
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IDirectoryFunctionService
    {
        IAsyncResult BeginGetDirectoryInfos(AsyncCallback callback, object state, string stPath, bool bWithSize);
        /// <summary>The entries of the directory, or null when it does not exist.</summary>
        IDirInfo[] EndGetDirectoryInfo(IAsyncResult result);
    }
}
