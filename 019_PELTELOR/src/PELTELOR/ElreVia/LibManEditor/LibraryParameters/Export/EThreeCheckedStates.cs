/*
 * Three check states, one of them a light-grayed checked state.
 */
namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters.Export
{
    internal enum EThreeCheckedStates
    {
        Checked,
        CheckedLightGrayed,
        Unchecked
    }
}
