// Stand-in for the IDE's message of the message view (PELTELOR.ElreVia.Core.Messages).
using System;

namespace PELTELOR.ElreVia.Core.Messages
{
    public interface IMessage
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        long Position { get; }
        short PositionOffset { get; }
        short Length { get; }
        string Text { get; }
        Severity Severity { get; }
    }
}
