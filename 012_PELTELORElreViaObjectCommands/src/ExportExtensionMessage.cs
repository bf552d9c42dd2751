namespace PELTELOR.ElreVia.ObjectCommands {

    using PELTELOR.ElreVia.Core.Messages;
    using PELTELOR.ElreVia.Core.Objects;

    /// <summary>
    /// An object that is exported as well, because it lies between exported objects.
    /// </summary>
    internal class ExportExtensionMessage : ExportImportMessage {

        public ExportExtensionMessage(IMetaObjectStub objectStub)
            : base(objectStub.ProjectHandle, objectStub.ObjectGuid, string.Format(Strings.ExportExtensionMessage, objectStub.Name), Severity.Information) {
        }
    }
}
