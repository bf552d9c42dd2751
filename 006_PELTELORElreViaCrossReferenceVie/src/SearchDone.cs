/*
 * Declares a callback that receives an array of CrossRefNode roots when it is invoked.
 */
namespace PELTELOR.ElreVia.CrossReferenceView
{
    internal delegate void SearchDone(CrossRefNode[] rootNodes);
}
