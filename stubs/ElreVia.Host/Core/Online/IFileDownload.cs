// Stand-in for the IDE's file transfer to a device (PELTELOR.ElreVia.Core.Online): an asynchronous
// download of a host stream to a file on the device, with progress.
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    /// <summary>The steps of a transfer; the parts name them two ways (Initialize/Download/Finish).</summary>
    public enum DownloadProgress
    {
        ReadingFileInfo,
        Starting,
        Flashing,
        Finishing,
        Initialize = Starting,
        Download = Flashing,
        Finish = Finishing
    }

    public interface IFileDownload
    {
    }

    public interface IFileDownload2 : IFileDownload
    {
        IAsyncResult BeginDownload(bool bOverwrite, AsyncCallback callback, object state);
        void GetProgress(IAsyncResult result, out DownloadProgress progress, out long lTransferred, out long lTotal);
        void CancelDownload(IAsyncResult result);
        void EndDownload(IAsyncResult result);
    }
}
