/*
 * A warning-severity message for one object that an import skipped, with its name filled into the
 * ImportSkipMessage resource format.
 */
namespace PELTELOR.ElreVia.ObjectCommands {

    using System;

    using PELTELOR.ElreVia.Core.Messages;

    /// <summary>
    /// An object the import skipped.
    /// </summary>
    internal class ImportSkipMessage : ExportImportMessage {

        public ImportSkipMessage(string stName)
            : base(-1, Guid.Empty, string.Format(Strings.ImportSkipMessage, stName), Severity.Warning) {
        }
    }
}
