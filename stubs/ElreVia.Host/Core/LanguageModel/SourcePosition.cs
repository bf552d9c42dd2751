// Stand-in for the IDE's source position class.
using System;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public class SourcePosition : ISourcePosition
    {
        public SourcePosition(int nProjectHandle, Guid objectGuid, long lPositionId, short sPositionOffset, short sLength)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            PositionId = lPositionId;
            PositionOffset = sPositionOffset;
            Length = sLength;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
        public long PositionId { get; }

        public long Position => PositionId;
        public short PositionOffset { get; }
        public short Length { get; }
        public long PositionCombination => PositionHelper.CombinePosition(PositionId, PositionOffset);
    }
}
