// Stand-in for the IDE's file transfer from a device (PELTELOR.ElreVia.Core.Online): an asynchronous
// upload of a device file into a host stream, with progress.
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    /// <summary>The steps of a transfer; the parts name them two ways (Initialize/Upload/Finish).</summary>
    public enum UploadProgress
    {
        ReadingFileInfo,
        Starting,
        Flashing,
        Finishing,
        Initialize = Starting,
        Upload = Flashing,
        Finish = Finishing
    }

    public interface IFileUpload
    {
    }

    public interface IFileUpload2 : IFileUpload
    {
        IAsyncResult BeginUpload(bool bOverwrite, AsyncCallback callback, object state);
        void GetProgress(IAsyncResult result, out UploadProgress progress, out long lTransferred, out long lTotal);
        void CancelUpload(IAsyncResult result);
        void EndUpload(IAsyncResult result);
    }

    public interface IFileUpload3 : IFileUpload2
    {
        void SetHostPath(string stHostPath);
    }

    /// <summary>A transfer that checks the file after it (can be switched off).</summary>
    public interface ICheckedFileTransfer
    {
        void DisableCheckedFileTransfer();
    }
}
