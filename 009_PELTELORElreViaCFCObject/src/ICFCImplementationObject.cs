using System.CodeDom;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.ImplementationObject;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Interface for CFC Implementation object
    /// </summary>
    /// <remarks>
    ///   A CFC object has a collection of all contained cfc items. This collection is hierarchical. That means that CFC pins belonging to
    ///   a CFC element are not in the items collection but child collections of the CFC element. There are several special item collections
    ///   belonging to elements e.g. inputs, outputs, parameters, etc. The elements of a item collection are called items to distinguish them
    ///   from the items of the cfc implementation object.
    /// </remarks>
    [ReleasedInterface]
    public interface ICFCImplementationObject : IImplementationObject, ILanguageModelSnippetProvider
    {
        /// <summary>
        /// Gets the collection of contained items.
        /// </summary>
        /// <seealso cref="ICFCItem"/>
        /// <seealso cref="ICFCItemList"/>
        ICFCItemList Items
        { get; }

        /// <summary>
        /// Find item with given id starting from this implementation object
        /// </summary>
        /// <param name="nId">Id of item to find</param>
        /// <returns>The item with the given id</returns>
        ICFCItem Find(long nId);

        /// <summary>
        /// Get execution order of an CFC element or RETURN
        /// </summary>
        /// <param name="item">The element to get the execution order for</param>
        /// <returns>If execution is not -1 it is the execution order (one based), otherwise the element is not executed</returns>
        /// <seealso cref="ICFCItem4.HasExecutionOrder"/>
        int GetExecutionOrder(ICFCItem item);

        /// <summary>
        /// Accept a visitor
        /// </summary>
        /// <param name="visitor">Visitor to accept</param>
        /// <seealso cref="ICFCItemVisitor"/>
        void Accept(ICFCItemVisitor visitor);

        /// <summary>
        /// Raised when a cfc item is added
        /// </summary>
        /// <value>Handler for the ItemAdded event.</value>
        event CFCItemEventHandler ItemAdded;

        /// <summary>
        /// Raised when a cfc item is removed
        /// </summary>
        /// <value>Handler for the ItemRemoved event.</value>
        event CFCItemEventHandler ItemRemoved;

        /// <summary>
        /// Raised when a cfc item is changed
        /// </summary>
        /// <value>Handler for the ItemChanged event.</value>
        event CFCItemChangedEventHandler ItemChanged;
    }
}
