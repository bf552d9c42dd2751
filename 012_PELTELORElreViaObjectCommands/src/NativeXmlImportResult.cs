namespace PELTELOR.ElreVia.ObjectCommands {

    /// <summary>
    /// The outcome of an import: failed, some objects skipped, or done (with or without a change
    /// of the primary project).
    /// </summary>
    public enum NativeXmlImportResult {
        Success,
        Failed,
        SuccessButSkippedObjects,
        Success_ChangesInSrcProject
    }
}
