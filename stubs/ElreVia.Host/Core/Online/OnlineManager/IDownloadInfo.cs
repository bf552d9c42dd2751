// Stand-in for the IDE's download information of a compiled application
// (PELTELOR.ElreVia.Core.Online.OnlineManager): memory areas, code pieces, references and the
// locations the device needs; declaration only (versions 2-8 add locations).
using System;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online.OnlineManager
{
    public interface IDownloadInfo
    {
        Guid CodeId { get; }
        Guid DataId { get; }
        IArea[] Areas { get; }
        ICodePiece[] CodePieces { get; }
        IExternalReference[] ExternalReferences { get; }
        IDataLocation CodeInitLocation { get; }
        IDataLocation GlobalInitPointerLocation { get; }
        IDataLocation GlobalExitPointerLocation { get; }
        IDataLocation DownloadPOUPointerLocation { get; }
        IDataLocation RelocCodeLocation { get; }
    }

    public interface IDownloadInfo2 : IDownloadInfo
    {
        IDataLocation TargetInformationLocation { get; }
    }

    public interface IDownloadInfo3 : IDownloadInfo2
    {
        IExternalReference[] SystemApplicationReferences { get; }
        IDataLocation FunctionReferenceResolutionLocation { get; }
    }

    public interface IDownloadInfo4 : IDownloadInfo3
    {
        IDataLocation SegmentInfoLocation { get; }
    }

    public interface IDownloadInfo5 : IDownloadInfo4
    {
        IDataLocation OnlineChange1Concurrent { get; }
        IDataLocation OnlineChange2Repeatable { get; }
    }

    public interface IDownloadInfo6 : IDownloadInfo5
    {
        IDataLocation ApplicationInfoLocation { get; }
    }

    public interface IDownloadInfo7 : IDownloadInfo6
    {
        IDataLocation OnlineChangeConcurrentBefore { get; }
        IDataLocation OnlineChangeConcurrentAfter { get; }
        IDataLocation CodeLocationInfo { get; }
    }

    public interface IDownloadInfo8 : IDownloadInfo7
    {
        IDataLocation PersistentInitOnlyNewVariablesLocation { get; }
    }
}
