// Stand-in for the IDE's download information (PELTELOR.ElreVia.Core.Online.OnlineManager): the
// stand-in compiler generates no machine code, so each compiled POU (StandInOnlineModel.Compile)
// becomes one code piece holding its ST text (UTF-8) in code area 0; data lives in area 1. The code and data ids are those of the language model (GetDownloadIds).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online.OnlineManager
{
    [TypeGuid("{b41d6e2f-39a7-4c58-8b06-7e5f1a2c9d43}")]
    public class StandInDownloadInfoProvider : IDownloadInfoProvider
    {
        private const int DataAreaSize = 0x10000;

        private static LanguageModelManager LanguageModel
            => (LanguageModelManager)ComponentModel.ComponentModel.Singleton.GetSharedInstance(typeof(LanguageModelManager));

        /// <summary>Null for an application without sources.</summary>
        public IDownloadInfo GetDownloadInfo(Guid guidApplication)
        {
            StandInContext context = LanguageModel.GetCompileContext(guidApplication) as StandInContext;
            if (context == null)
                return null;
            LanguageModel.GetDownloadIds(guidApplication, out Guid codeId, out Guid dataId);
            var pieces = new List<ICodePiece>();
            int nEnd = 0;
            foreach (StandInOnlineModel.CompiledPOU pou in StandInOnlineModel.Compile(context))
            {
                pieces.Add(new CodePiece(new Location(0, pou.Offset), pou.Code));
                nEnd = pou.Offset + pou.Code.Length;
            }
            return new DownloadInfo(codeId, dataId, pieces.ToArray(), (uint)((nEnd + 15) & ~15));
        }

        public IDownloadInfo GetOfflineBootProjectInfo(Guid guidApplication) => GetDownloadInfo(guidApplication);

        private class Location : IDataLocation
        {
            public Location(ushort area, int nOffset) { Area = area; Offset = nOffset; }
            public ushort Area { get; }
            public int Offset { get; }
        }

        private class Area : IArea2
        {
            public Area(int nIndex, uint size, DataSegmentFlags flags) { Index = nIndex; Size = size; Flags = flags; }
            public int Index { get; }
            public uint Size { get; }
            public DataSegmentFlags Flags { get; }
            public uint Checksum => 0;
        }

        private class CodePiece : ICodePiece2
        {
            public CodePiece(IDataLocation destination, byte[] code) { Destination = destination; Code = code; }
            public IDataLocation Destination { get; }
            public byte[] Code { get; }
            public int Length => Code.Length;
        }

        private class DownloadInfo : IDownloadInfo8
        {
            public DownloadInfo(Guid codeId, Guid dataId, ICodePiece[] pieces, uint codeSize)
            {
                CodeId = codeId;
                DataId = dataId;
                CodePieces = pieces;
                Areas = new IArea[] { new Area(0, codeSize + 16, DataSegmentFlags.Code), new Area(1, DataAreaSize, DataSegmentFlags.Data) };
                CodeInitLocation = new Location(0, (int)codeSize);
            }

            public Guid CodeId { get; }
            public Guid DataId { get; }
            public IArea[] Areas { get; }
            public ICodePiece[] CodePieces { get; }
            public IExternalReference[] ExternalReferences => new IExternalReference[0];
            public IExternalReference[] SystemApplicationReferences => new IExternalReference[0];
            public IDataLocation CodeInitLocation { get; }
            public IDataLocation GlobalInitPointerLocation => new Location(1, 0);
            public IDataLocation GlobalExitPointerLocation => new Location(1, 8);
            public IDataLocation DownloadPOUPointerLocation => null;
            public IDataLocation RelocCodeLocation => new Location(1, 16);
            public IDataLocation TargetInformationLocation => null;
            public IDataLocation FunctionReferenceResolutionLocation => null;
            public IDataLocation SegmentInfoLocation => null;
            public IDataLocation OnlineChange1Concurrent => null;
            public IDataLocation OnlineChange2Repeatable => null;
            public IDataLocation ApplicationInfoLocation => null;
            public IDataLocation OnlineChangeConcurrentBefore => null;
            public IDataLocation OnlineChangeConcurrentAfter => null;
            public IDataLocation CodeLocationInfo => null;
            public IDataLocation PersistentInitOnlyNewVariablesLocation => null;
        }
    }
}
