namespace PELTELOR.ElreVia.ObjectCommands {

    using System;

    using PELTELOR.ElreVia.Core.Messages;

    /// <summary>
    /// An export that failed, at an object (or at none: handle -1, empty guid).
    /// </summary>
    internal class ExportErrorMessage : ExportImportMessage {

        public ExportErrorMessage(int nProjectHandle, Guid objectGuid, Exception exception, string stProfileName)
            : base(nProjectHandle, objectGuid, string.Format(Strings.ExportErrorMessage, exception.Message), Severity.Error) {
            Exception = exception;
            ProfileName = stProfileName;
        }

        public Exception Exception { get; }

        public string ProfileName { get; }
    }
}
