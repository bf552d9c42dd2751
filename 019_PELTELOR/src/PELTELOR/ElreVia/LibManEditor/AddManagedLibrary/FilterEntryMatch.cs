/*
 * Three-valued filter outcome: not applicable, hide, or show.
 */
namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary
{
    internal enum FilterEntryMatch
    {
        NotApplicable,
        Hide,
        Show,
    }
}
