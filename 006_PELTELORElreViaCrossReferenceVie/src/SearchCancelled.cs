/*
 * Declares a parameterless void delegate type, named for search cancellation, with no payload.
 */
namespace PELTELOR.ElreVia.CrossReferenceView
{
    internal delegate void SearchCancelled();
}
