/*
 * Editor positions for library parameters: export, import, reset and OK.
 */
namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters
{
    public enum EEditorPosition
    {
        Undefined,
        Export,
        Import,
        Reset,
        Ok,
    }
}
