/*
 * Match kinds: Comment, Partial and Exact.
 */
namespace PELTELOR.ElreVia.LibManEditor
{
    internal enum MatchType
    {
        Comment,
        Partial,
        Exact
    }
}
