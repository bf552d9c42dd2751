/*
 * Stores a combined position and splits it once, in the constructor, into a position id and an
 * offset with PositionHelper.SplitPosition. Position returns the id, and Length is always 0.
 */
using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>A source position given as a combined position (position id and offset) in an object.</summary>
    internal class MySourcePosition : ISourcePosition
    {
        public MySourcePosition(int nProjectHandle, Guid objectGuid, long nPositionCombination)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            PositionCombination = nPositionCombination;
            // The split result is fixed here, because the properties only return stored values.
            PositionHelper.SplitPosition(nPositionCombination, out long lPositionId, out short sOffset);
            PositionId = lPositionId;
            PositionOffset = sOffset;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
        public long PositionId { get; }
        public long Position => PositionId;
        public short PositionOffset { get; }
        public short Length => 0;
        public long PositionCombination { get; }
    }
}
