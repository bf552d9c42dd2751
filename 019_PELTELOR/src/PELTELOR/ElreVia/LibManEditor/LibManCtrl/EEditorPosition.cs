/*
 * Editor positions for the library manager control, from Undefined to Export.
 */
namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    public enum EEditorPosition
    {
        Undefined,
        Parameters,
        Placeholders,
        Repository,
        DownloadMissingLibraries,
        Properties,
        Details,
        Delete,
        TryToReload,
        Export,
    }
}
