/*
 * Comparison outcomes: Different, Better, Worse and Equal.
 */
namespace PELTELOR.ElreVia.LibManEditor
{
    internal enum QualityComparison
    {
        Different,
        Better,
        Worse,
        Equal
    }
}
