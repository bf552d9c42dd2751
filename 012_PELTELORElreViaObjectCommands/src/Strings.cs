/*
 * Typed access to this assembly's string resources: each property looks up the key equal to its
 * own name in one ResourceManager, which is created on first use over the embedded Strings
 * resources.
 */
namespace PELTELOR.ElreVia.ObjectCommands {

    using System.Resources;

    /// <summary>
    /// The string resources of this plug-in (Strings.resx); the commands also read them by key
    /// through the engine's resource manager.
    /// </summary>
    internal class Strings {

        /// <summary>
        /// Null until ResourceManager is first read, then kept for all later lookups.
        /// </summary>
        private static ResourceManager s_resourceManager;

        internal static ResourceManager ResourceManager {
            get {
                // Created lazily, so nothing is loaded until a text is asked for.
                if (s_resourceManager == null) {
                    // The base name must match the embedded resource's full name, namespace plus
                    // Strings; with a mismatch, lookups fail with
                    // MissingManifestResourceException.
                    s_resourceManager = new ResourceManager("PELTELOR.ElreVia.ObjectCommands.Strings", typeof(Strings).Assembly);
                }
                return s_resourceManager;
            }
        }

        /// <summary>
        /// Each key comes from nameof, so renaming a property renames the key it looks up; the
        /// .resx entry must be renamed with it, or GetString returns null.
        /// </summary>
        internal static string AddOns => ResourceManager.GetString(nameof(AddOns));
        internal static string ResolvingMissingAddons => ResourceManager.GetString(nameof(ResolvingMissingAddons));
        internal static string ExportFileAlreadyExisting => ResourceManager.GetString(nameof(ExportFileAlreadyExisting));
        internal static string SelectImportTarget => ResourceManager.GetString(nameof(SelectImportTarget));
        internal static string ErrorsDuringImport => ResourceManager.GetString(nameof(ErrorsDuringImport));
        internal static string NoErrorsDuringImport => ResourceManager.GetString(nameof(NoErrorsDuringImport));
        internal static string NoErrorsDuringImportButSomeObjectsWereSkipped => ResourceManager.GetString(nameof(NoErrorsDuringImportButSomeObjectsWereSkipped));
        internal static string ObjectCommandCategory => ResourceManager.GetString(nameof(ObjectCommandCategory));
        internal static string ExportImportMessages => ResourceManager.GetString(nameof(ExportImportMessages));
        internal static string ExportExtensionMessage => ResourceManager.GetString(nameof(ExportExtensionMessage));
        internal static string ExportErrorMessage => ResourceManager.GetString(nameof(ExportErrorMessage));
        internal static string ExportProgressMessage => ResourceManager.GetString(nameof(ExportProgressMessage));
        /// <summary>
        /// ImportErrorMessage, ImportProgressMessage and ImportSkipMessage are format strings; the
        /// message classes pass each of them to string.Format with one argument.
        /// </summary>
        internal static string ImportErrorMessage => ResourceManager.GetString(nameof(ImportErrorMessage));
        internal static string ImportProgressMessage => ResourceManager.GetString(nameof(ImportProgressMessage));
        internal static string ImportSkipMessage => ResourceManager.GetString(nameof(ImportSkipMessage));
        internal static string ExportOneFilePerSubtree => ResourceManager.GetString(nameof(ExportOneFilePerSubtree));
        internal static string ImportEntries => ResourceManager.GetString(nameof(ImportEntries));
        internal static string ImportTargetProject => ResourceManager.GetString(nameof(ImportTargetProject));
        internal static string OK => ResourceManager.GetString(nameof(OK));
        internal static string Cancel => ResourceManager.GetString(nameof(Cancel));
    }
}
