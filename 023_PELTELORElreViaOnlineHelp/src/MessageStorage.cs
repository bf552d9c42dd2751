/*
 * Supplies the message and category types that offline help uses to post warnings to the host's
 * message storage. A message carries only text and severity and is not tied to any project, object
 * or source position.
 */
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.OnlineHelp
{
    public class OfflineHelpMessage : IMessage
    {
        private readonly string _text;
        private readonly Severity _severity;

        public OfflineHelpMessage(string text, Severity severity)
        {
            _text = text;
            _severity = severity;
        }

        /// <summary>
        /// Zero values and Guid.Empty show that the message points at no project, object or
        /// position.
        /// </summary>
        public int ProjectHandle => 0;
        public Guid ObjectGuid => Guid.Empty;
        public long Position => 0;
        public short PositionOffset => 0;
        public short Length => 0;
        public string Text => _text;
        public Severity Severity => _severity;
        /// <summary>
        /// One shared category instance, so every offline help message groups under "Offline Help".
        /// </summary>
        public static readonly IMessageCategory Category = new OfflineHelpMessageCategory();
    }

    [TypeGuid("{05581BD1-66D3-4251-AFF2-047CC8E9ADF7}")]
    public class OfflineHelpMessageCategory : IMessageCategory
    {
        public string Text => "Offline Help";
        public System.Drawing.Icon Icon => null;
    }
}
