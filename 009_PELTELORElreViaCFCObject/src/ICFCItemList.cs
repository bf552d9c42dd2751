using System;
using System.Collections;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
	/// <summary>
	/// Interface for a list of CFC items.
	/// </summary>
	[ReleasedInterface]
	public interface ICFCItemList : IEnumerable, PELTELOR.ElreVia.Core.Objects.IGenericObject {
	    /// <summary>
	    /// Gets / sets the owning object
	    /// </summary>
		object Owner
		{ get; set; }

		/// <summary>
		/// The count covers only this list's direct items; pins held in an element's child lists
		/// are not included in the implementation object's top-level count.
		/// </summary>
		int Count
		{ get; }
		#region List methods
		/// <summary>
		/// Checks whether a given item is contained in list or not
		/// </summary>
		/// <param name="item">the item to check for</param>
		/// <returns>true if item is in list, false otherwise</returns>
		bool Contains(ICFCItem item);

		/// <summary>
		/// Checks whether a given item is contained in list or not
		/// </summary>
		/// <param name="nId">the id of the item to check for</param>
		/// <returns>true if item is in list, false otherwise</returns>
		bool Contains(long nId);

		/// <summary>
		/// Queries the index of a given item in list
		/// </summary>
		/// <param name="item">item the index of which should be returned</param>
		/// <returns>the index of the given item or -1 if the item is not in list</returns>
		int IndexOf(ICFCItem item);

		/// <summary>
		/// Queries the index of a given item in list
		/// </summary>
		/// <param name="nId">the id of the item the index of which should be returned</param>
		/// <returns>the index of the item with the given id or -1 if there is no item with that id in the list</returns>
		int IndexOf(long nId);

		/// <summary>
		/// Indexer property for accessing items of the list
		/// </summary>
		ICFCItem this[int nIndex]
		{ get; set; }

		/// <summary>
		/// Adds a new item to the end of the list
		/// </summary>
		/// <param name="item">the new item to add</param>
		/// <returns>index of added item</returns>
		int Add(ICFCItem item);

		/// <summary>
		/// Inserts a new item at a given index
		/// </summary>
		/// <param name="nIndex">the index the new item should be inserted at</param>
		/// <param name="item">the item to be inserted</param>
		void Insert(int nIndex, ICFCItem item);

		/// <summary>
		/// Removes an item from the list
		/// </summary>
		/// <param name="item">the item to be removed</param>
		void Remove(ICFCItem item);

		/// <summary>
		/// Removes an item (specified by its id) from the list
		/// </summary>
		/// <param name="nId">the id of the item to be removed</param>
		void Remove(long nId);

		/// <summary>
		/// Removes the item at a specified index from the list
		/// </summary>
		/// <param name="nIndex">the index of the item to be removed</param>
		void RemoveAt(int nIndex);

		/// <summary>
		/// Clears the list
		/// </summary>
		void Clear();

		/// <summary>
		/// Copies all elements of the list to another array starting at a specified index
		/// </summary>
		/// <param name="array">array to copy elements to</param>
		/// <param name="nIndex">index where to begin copying</param>
		void CopyTo(Array array, int nIndex);
		#endregion
	
		/// <summary>
		/// Raised when an item is added to the list
		/// </summary>
		/// <seealso cref="ItemRemoved"/>
		event CFCItemEventHandler ItemAdded;

		/// <summary>
		/// Raised when an item is removed from the list
		/// </summary>
		/// <seealso cref="ItemAdded"/>
		event CFCItemEventHandler ItemRemoved;
	}
}
