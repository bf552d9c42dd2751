namespace PELTELOR.ElreVia.ObjectCommands {

    using System;

    using PELTELOR.ElreVia.Core.Messages;

    /// <summary>
    /// A message of export or import: a text about an object (or about none), without a source
    /// position.
    /// </summary>
    internal abstract class ExportImportMessage : IMessage {

        protected ExportImportMessage(int nProjectHandle, Guid objectGuid, string stText, Severity severity) {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            Text = stText;
            Severity = severity;
        }

        public int ProjectHandle { get; }
        public Guid ObjectGuid { get; }
        public long Position => 0;
        public short PositionOffset => 0;
        public short Length => 0;
        public string Text { get; }
        public Severity Severity { get; }
    }
}
