using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Comparer for the items of two CFC implementation objects
    /// </summary>
    [ReleasedInterface]
    public interface ICFCItemComparer : IDiffComparer
    {
        /// <summary>
        /// Initializes the comparer with the implementation objects to compare
        /// </summary>
        /// <param name="implObjLeft">Left implementation object for comparison</param>
        /// <param name="implObjRight">Right implementation object for comparison</param>
        void Initialize(ICFCImplementationObject implObjLeft, ICFCImplementationObject implObjRight);

        /// <summary>
        /// Checks whether only the execution order of two elements has changed
        /// </summary>
        /// <param name="leftElement">Element of left implementation object</param>
        /// <param name="rightElement">Element of right implementation object</param>
        /// <param name="bIgnoreWhitespace">Whether whitespaces should be ignored</param>
        /// <param name="bIgnoreComments">Whether comments should be ignored</param>
        /// <param name="bIgnoreProperties">Whether properties should be ignored</param>
        /// <returns>True if only the execution order changed; otherwise false</returns>
        bool OnlyExecutionOrderChanged(ICFCElement leftElement, ICFCElement rightElement, bool bIgnoreWhitespace, bool bIgnoreComments, bool bIgnoreProperties);
    }
}
