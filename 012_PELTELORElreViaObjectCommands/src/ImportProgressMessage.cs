/*
 * Text-severity import progress messages: the object name fills the ImportProgressMessage resource
 * format.
 */
namespace PELTELOR.ElreVia.ObjectCommands {

    using System;

    using PELTELOR.ElreVia.Core.Messages;

    /// <summary>
    /// An object imported (from a file).
    /// </summary>
    internal class ImportProgressMessage : ExportImportMessage {

        /// <summary>
        /// The file name goes after the formatted text, unformatted, so file motor.xml adds "
        /// (motor.xml)".
        /// </summary>
        public ImportProgressMessage(string stName, string stFileName)
            : base(-1, Guid.Empty, string.Format(Strings.ImportProgressMessage, stName) + " (" + stFileName + ")", Severity.Text) {
        }

        public ImportProgressMessage(string stName)
            : base(-1, Guid.Empty, string.Format(Strings.ImportProgressMessage, stName), Severity.Text) {
        }
    }
}
