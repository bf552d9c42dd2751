// Stand-in for the IDE's source position (object, position id, offset, length).
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ISourcePosition
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        long PositionId { get; }
        /// <summary>The position id (as PositionId).</summary>
        long Position { get; }
        short PositionOffset { get; }
        short Length { get; }
        long PositionCombination { get; }
    }
}
