// Stand-in compiler: a plain message (no object or position) of a check.
using System;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInMessage : IMessage
    {
        internal StandInMessage(Severity severity, string stText)
        {
            Severity = severity;
            Text = stText;
        }

        public int ProjectHandle => -1;
        public Guid ObjectGuid => Guid.Empty;
        public long Position => 0;
        public short PositionOffset => 0;
        public short Length => 0;
        public string Text { get; }
        public Severity Severity { get; }
        public override string ToString() => Severity + ": " + Text;
    }
}
