// Stand-in for the IDE's build messages: an error or warning of the stand-in build at an object and
// a position of it, on the "Build" page of the message view.
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public class BuildMessage : IMessage
    {
        public BuildMessage(int nProjectHandle, Guid objectGuid, long nPosition, string stText, Severity severity)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            Position = nPosition;
            Text = stText;
            Severity = severity;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
        public long Position { get; }
        public short PositionOffset => 0;
        public short Length => 0;
        public string Text { get; }
        public Severity Severity { get; }
        public override string ToString() => Severity + ": " + Text;
    }

    public class BuildMessageCategory : IMessageCategory
    {
        public static readonly BuildMessageCategory Instance = new BuildMessageCategory();
        public string Text => "Build";
        public Icon Icon => null;
    }
}
