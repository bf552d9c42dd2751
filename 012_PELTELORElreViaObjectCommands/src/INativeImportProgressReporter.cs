namespace PELTELOR.ElreVia.ObjectCommands {

    using PELTELOR.ElreVia.Core.Objects;

    /// <summary>
    /// Receives the events of an import: each pasted object, the name conflicts (which it may
    /// resolve or cancel) and the skipped objects.
    /// </summary>
    public interface INativeImportProgressReporter {

        void HandleProgress(object sender, StructuredViewPasteNodeEventArgs e);

        void HandleConflict(object sender, StructuredViewPasteConflictEventArgs e);

        void HandleSkip(object sender, StructuredViewPasteSkipEventArgs e);
    }
}
