/*
 * Declares a delegate that maps a cross-reference search request to an array of result nodes.
 */
using PELTELOR.ElreVia.LanguageModelUtilities;

namespace PELTELOR.ElreVia.CrossReferenceView
{
    internal delegate ICrossReferenceNode[] SearchFunction(CrossReferenceSearchRequest request);
}
