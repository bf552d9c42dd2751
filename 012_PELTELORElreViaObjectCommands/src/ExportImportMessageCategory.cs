namespace PELTELOR.ElreVia.ObjectCommands {

    using System.Drawing;

    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.Messages;

    /// <summary>
    /// The page of the message view with the messages of export and import.
    /// </summary>
    [TypeGuid("{8D3A51C6-2E7F-4B90-A4C8-61F0B2D9E357}")]
    public class ExportImportMessageCategory : IMessageCategory {

        public static readonly ExportImportMessageCategory Singleton = new ExportImportMessageCategory();

        public string Text => Strings.ExportImportMessages;

        public Icon Icon => null;
    }
}
