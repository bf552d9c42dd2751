// Stand-in for the IDE's online side of an application object (PELTELOR.ElreVia.Core.Online): the
// settings a download reads from the application; declaration only.
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    public interface IOnlineApplicationObject
    {
        /// <summary>The application this one is a child of, or Guid.Empty.</summary>
        Guid ParentApplicationGuid { get; }
    }

    public interface IOnlineApplicationObject5 : IOnlineApplicationObject
    {
        bool TargetSupportsBootApplicationOnDownload { get; }
        IBootApplicationSettings BootApplicationSettings { get; }
    }

    public interface IOnlineApplicationObject6 : IOnlineApplicationObject5
    {
        bool EncryptedDownload { get; }
        uint FirmCode { get; }
        uint ProductCode { get; }
    }

    public interface IOnlineApplicationObject9 : IOnlineApplicationObject6
    {
        bool EncryptedDownloadWithX509Certificates { get; }
        bool SignDownloadWithX509Certificate { get; }
    }

    public interface IChildOnlineApplicationObject : IOnlineApplicationObject
    {
        bool KeepApplicationOnParentOnlineChange { get; }
    }

    public interface IBootApplicationSettings
    {
        bool CreateBootApplicationOnDownload { get; }
    }
}
