using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.ProjectCompare;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Diff of two CFC implementation objects
    /// </summary>
    [ReleasedInterface]
    public interface ICFCDiff
    {
        /// <summary>
        /// Initializes diff with specified implementation objects to compare
        /// </summary>
        /// <param name="implObjLeft">Left implementation object for comparison</param>
        /// <param name="implObjRight">Right implementation object for comparison</param>
        /// <param name="ignoreWhitespace">Whether whitespaces should be ignored while comparing INST code</param>
        /// <param name="ignoreComments">Whether comments should be ignored while comparing INST code</param>
        /// <param name="opposeChanges">Whether IStatement.OpposeChanges should be queryd when comparing left and right items</param>
        void Initialize(ICFCImplementationObject implObjLeft, ICFCImplementationObject implObjRight, bool ignoreWhitespace, bool ignoreComments, bool opposeChanges);

        /// <summary>
        /// Count of added items
        /// </summary>
        int Additions { get; }

        /// <summary>
        /// Count of deleted items
        /// </summary>
        int Deletions { get; }

        /// <summary>
        /// Count of changed items
        /// </summary>
        int Changes { get; }

        /// <summary>
        /// Calculates diff result
        /// </summary>
        /// <seealso cref="ICFCDiff.Initialize"/>
        void Calculate();

        /// <summary>
        /// Returns virtual Cfc left implementationobject. A diff result containing added and deleted items, on the right side.
        /// </summary>
        /// <value>The virtual right cfc left implementationobject.</value>
        ICFCImplementationObject VirtualLeftCFCImplementationObject { get; }

        /// <summary>
        /// Returns virtual Cfc right implementationobject. A diff result containing added and deleted items, on the left side.
        /// </summary>
        /// <value>The virtual right cfc left implementationobject.</value>
        ICFCImplementationObject VirtualRightCFCImplementationObject { get; }

        /// <summary>
        /// Get the diff index the left item with id <paramref name="id"/> resides in, if present
        /// </summary>
        /// <param name="id">Id of item to check for</param>
        /// <returns>Index in left implementation object diff equivalent or -1 if not present</returns>
        int GetLeftDiffIndex(long id);

        /// <summary>
        /// Get the diff index the right item with id <paramref name="id"/> resides in, if present
        /// </summary>
        /// <param name="id">Id of item to check for</param>
        /// <returns>Index in right implementation object diff equivalent or -1 if not present</returns>
        int GetRightDiffIndex(long id);

        /// <summary>
        /// Get the item for the virtual left side by index
        /// </summary>
        /// <param name="index">Index of item to return</param>
        /// <returns>Item with index <paramref name="index"/> or <code>null</code> if index is illegal.</returns>
        ICFCItem GetVirtualLeftItem(int index);

        /// <summary>
        /// Get the item for the virtual right side by index
        /// </summary>
        /// <param name="index">Index of item to return</param>
        /// <returns>Item with index <paramref name="index"/> or <code>null</code> if index is illegal.</returns>
        ICFCItem GetVirtualRightItem(int index);

        /// <summary>
        /// Get the count of virtual items
        /// </summary>
        int VirtualItemCount { get; }

        /// <summary>
        /// Get the state of the diff item with index <code>index</code>
        /// </summary>
        /// <param name="index">The index of the item to return</param>
        /// <returns>The state of the diff item with index <code>index</code></returns>
        DiffState GetDiffState(int index);
        /// <summary>
        /// Get the diff item at the given <code>index</code>
        /// </summary>
        /// <param name="index">Index of item to get</param>
        /// <returns>The diff item a the given <code>index</code></returns>
        IDiffItem GetDiffItem(int index);

        /// <summary>
        /// Get the diff item owning the given CFC item
        /// </summary>
        /// <param name="item">The CFC item to get the diffitem for</param>
        /// <returns>The diff item owing the given item or null if diff item could not be located</returns>
        IDiffItem GetDiffItem(ICFCItem item);

        /// <summary>
        /// Checks whether only the execution order of the given diff item changed
        /// </summary>
        bool OnlyExecutionOrderChanged(IDiffItem item);

        /// <summary>
        /// Checks whether the start of feedback of the given diff item changed
        /// </summary>
        bool StartOfFeedbackChanged(IDiffItem item);

        /// <summary>
        /// Gets the accept state of diff item with given <code>index</code>
        /// </summary>
        /// <param name="index">Index of diff item</param>
        /// <returns>Accept state of diff item with given <code>index</code></returns>
        /// <seealso cref="ICFCDiff.SetAcceptState"/>
        AcceptState GetAcceptState(int index);

        /// <summary>
        /// Sets the accept state of the diff item with given <code>index</code> to given new state.
        /// </summary>
        /// <param name="index">Index diff item to change accept state of</param>
        /// <param name="acceptState">New accept state to set</param>
        /// <param name="newImpl">New impl to be altered if the changes state of the element got accepted</param>
        /// <seealso cref="AcceptState"/>
        /// <seealso cref="ICFCDiff.GetAcceptState"/>
        void SetAcceptState(int index, AcceptState acceptState, ICFCImplementationObject newImpl);

        /// <summary>
        /// Replaces the implementationobject, either left or right with another one
        /// </summary>
        /// <param name="impl">The new implementationobject</param>
        /// <param name="left">True, if impl is the new left implementationobject, otherwise false</param>
        void ReplaceImplementationObject(ICFCImplementationObject impl, bool left);

        /// <summary>
        /// Checks wether execution order of two elements has changed
        /// </summary>
        /// <param name="leftElement">Element of left implementation object</param>
        /// <param name="rightElement">Element of right implementation object</param>
        /// <returns>True if execution order changed; otherweise false</returns>
        bool ExecutionOrderChanged(ICFCElement leftElement, ICFCElement rightElement);

        /// <summary>
        /// Removes an id from the diff list of the virtual left
        /// </summary>
        /// <param name="id">The id to remove</param>
        void RemoveLeftDiffId(long id);

        /// <summary>
        /// Replaces the id of item with <code>oldId</code> with <code>newId</code> in diff list for virtual left at <code>index</code>
        /// </summary>
        /// <param name="oldId">Id that should be replaced</param>
        /// <param name="newId">Id to replace the old id with</param>
        /// <param name="index">Index to replace id in</param>
        void ReplaceLeftDiffId(long oldId, long newId, int index);

        /// <summary>
        /// Raised when a shodow item is created by adding an item to the virtual left implementation object
        /// </summary>
        event EventHandler<ShadowItemEventArgs> ShadowItemCreated;
    }
}
