/*
 * Library error states: none, error, dependency error, tampered.
 */
namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    public enum LibraryErrorState
    {
        NoError,
        Error,
        DependencyError,
        Tampered,
    }
}
