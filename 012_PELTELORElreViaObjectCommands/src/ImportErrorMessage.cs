namespace PELTELOR.ElreVia.ObjectCommands {

    using System;

    using PELTELOR.ElreVia.Core.Messages;

    /// <summary>
    /// An import that failed, for a file or object name, or as a whole.
    /// </summary>
    internal class ImportErrorMessage : ExportImportMessage {

        public ImportErrorMessage(string stName, Exception exception)
            : base(-1, Guid.Empty, stName + ": " + string.Format(Strings.ImportErrorMessage, exception.Message), Severity.Error) {
            Exception = exception;
        }

        public ImportErrorMessage(Exception exception)
            : base(-1, Guid.Empty, string.Format(Strings.ImportErrorMessage, exception.Message), Severity.Error) {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
