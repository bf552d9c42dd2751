using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Service object to use the algorithm for ordering by data flow during the session of an implementation object
    /// </summary>
    [ReleasedInterface]
    public interface ICFCOrderByDataFlowService
    {
        /// <summary>
        /// Method to initialize the service with an <see cref="ICFCImplementationObject"/> and a list of selected pages
        /// </summary>
        /// <param name="implementationObject">ICFCImplementationObject to order by dataflow</param>
        /// <param name="selectedPageIds">Ids of pages to be ordered. Ignored pages won't be changed in any way</param>
        void Initialize(ICFCImplementationObject implementationObject, long[] selectedPageIds);

        /// <summary>
        /// Method to order the <see cref="ICFCImplementationObject"/> by its dataflow
        /// </summary>
        /// <returns>A new <see cref="ICFCImplementationObject"/> ordered by its dataflow</returns>
        ICFCImplementationObject OrderByDataFlow();

        /// <summary>
        /// Compares the execution orders of the CFCElements of two ordered <see cref="ICFCImplementationObject"/>s
        /// </summary>
        /// <param name="firstImplementation">Ordered ICFCImplementationObject to compare execution orders of CFCElements with the second one</param>
        /// <param name="secondImplementation">Ordered ICFCImplementationObject to compare execution orders of CFCElements with the first one</param>
        bool ExecutionOrdersAreEqual(ICFCImplementationObject firstImplementation, ICFCImplementationObject secondImplementation);

        /// <summary>
        /// Method to inform whether a <see cref="ICFCElement"/> is within a feedback or not and retrieve the feedback affected 
        /// <see cref="ICFCItem"/>s if the <see cref="ICFCElement"/> is within a feedback
        /// </summary>
        /// <param name="element">ICFCElement to check whether it's within a feedback or not</param>
        /// <param name="feedbackAffectedItems">
        /// IEnumerable with the ids of the items that are affected by the feedback. This method will only retrieve the ids of 
        /// the items that are affected by the given element's feedback
        /// </param>
        /// <returns>true if the given element is within a feedback; false otherwise</returns>
        bool IsWithinFeedback(ICFCElement element, out IEnumerable<long> feedbackAffectedItems);
    }
}
