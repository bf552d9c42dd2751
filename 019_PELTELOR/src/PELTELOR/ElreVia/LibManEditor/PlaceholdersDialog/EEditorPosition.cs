/*
 * Names the editor positions passed to SetEnabled; Undefined is first, so it is the default zero
 * value.
 */
namespace PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog {
    public enum EEditorPosition {
        Undefined,
        Update
    }
}
