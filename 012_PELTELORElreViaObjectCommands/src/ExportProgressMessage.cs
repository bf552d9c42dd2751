namespace PELTELOR.ElreVia.ObjectCommands {

    using System;

    using PELTELOR.ElreVia.Core.Messages;

    /// <summary>
    /// An object written to an export file.
    /// </summary>
    internal class ExportProgressMessage : ExportImportMessage {

        public ExportProgressMessage(int nProjectHandle, Guid objectGuid, string stFileName)
            : base(nProjectHandle, objectGuid, string.Format(Strings.ExportProgressMessage, stFileName), Severity.Text) {
        }
    }
}
