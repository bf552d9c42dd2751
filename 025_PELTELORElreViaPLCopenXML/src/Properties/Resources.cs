/*
 * Serves the localized texts of the part: each property looks up its own name as a key through one
 * shared ResourceManager, in the UI culture current at the time of the call.
 */
using System.Globalization;
using System.Resources;

namespace PELTELOR.ElreVia.PLCopenXML.Properties;

/// <summary>
/// The texts of the part (Resources.resx).
/// </summary>
internal static class Resources
{
    /// <summary>
    /// The base name must match the manifest name of the embedded resource, or every lookup throws
    /// MissingManifestResourceException.
    /// </summary>
    private static readonly ResourceManager s_resourceManager = new ResourceManager("PELTELOR.ElreVia.PLCopenXML.Properties.Resources", typeof(Resources).Assembly);

    /// <summary>
    /// Reads CurrentUICulture on every call, so a changed UI language affects later reads; a key
    /// missing from the table yields null.
    /// </summary>
    private static string Get(string name) => s_resourceManager.GetString(name, CultureInfo.CurrentUICulture);

    /// <summary>
    /// nameof ties each key to its property name, so renaming a property also needs the resx entry
    /// renamed.
    /// </summary>
    internal static string NotSpecified => Get(nameof(NotSpecified));
    internal static string RootSelection => Get(nameof(RootSelection));
    internal static string MultipleSelection => Get(nameof(MultipleSelection));
    internal static string AllObjectTypes => Get(nameof(AllObjectTypes));
    internal static string AllOfObjectType => Get(nameof(AllOfObjectType));
    internal static string ResolveConflict_ReplaceAll => Get(nameof(ResolveConflict_ReplaceAll));
    internal static string ResolveConflict_CopyAll => Get(nameof(ResolveConflict_CopyAll));
    /// <summary>
    /// The import dialog shows this as the "import as" text of a conflicting object that is
    /// skipped.
    /// </summary>
    internal static string ResolveConflict_SkipAll => Get(nameof(ResolveConflict_SkipAll));
    internal static string Column_Object => Get(nameof(Column_Object));
    internal static string Column_ImportAs => Get(nameof(Column_ImportAs));
    internal static string ObjectType_Program => Get(nameof(ObjectType_Program));
    internal static string ObjectType_FunctionBlock => Get(nameof(ObjectType_FunctionBlock));
    internal static string ObjectType_Function => Get(nameof(ObjectType_Function));
    internal static string ObjectType_DataType => Get(nameof(ObjectType_DataType));
    internal static string ImportCommand_Name => Get(nameof(ImportCommand_Name));
    internal static string ImportCommand_Description => Get(nameof(ImportCommand_Description));
    internal static string ImportCommand_Filter => Get(nameof(ImportCommand_Filter));
    internal static string ImportCommand_Imported => Get(nameof(ImportCommand_Imported));
    internal static string ImportCommand_CannotPlace => Get(nameof(ImportCommand_CannotPlace));
    internal static string ImportCommand_NameTaken => Get(nameof(ImportCommand_NameTaken));
    internal static string Category_Text => Get(nameof(Category_Text));
}
