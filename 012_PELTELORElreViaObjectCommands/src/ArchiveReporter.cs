namespace PELTELOR.ElreVia.ObjectCommands {

    using PELTELOR.ElreVia.Core.Components;

    /// <summary>
    /// The archive reporter of an export; the archive writer has nothing to report to it here.
    /// </summary>
    internal class ArchiveReporter : IArchiveReporter {
    }
}
