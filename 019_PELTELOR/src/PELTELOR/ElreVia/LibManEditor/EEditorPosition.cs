/*
 * Two enums: documentation states, and editor positions for download, cancel, uninstall, progress
 * and close.
 */
namespace PELTELOR.ElreVia.LibManEditor
{
    public enum DocumentationInfoMode
    {
        Normal,
        Creating,
        Recreating,
        NoDocumentation,
        UpdateImpossibleNewerLibrary,
        CreationError,
        OnDemand,
    }

    public enum EEditorPosition
    {
        Undefined,
        StartDownload,
        CancelDownload,
        Uninstall,
        ProgressIndicator,
        Close,
    }
}
