using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
	/// <summary>
	/// Interface describing modification information
	/// </summary>
    [ReleasedInterface]
	public interface ICFCModification
	{
		/// <summary>
		/// Gets / sets whether this item was added or not
		/// </summary>
		bool Added
		{ get; set; }

		/// <summary>
		/// Gets / sets whether this item was deleted or not
		/// </summary>
		bool Deleted
		{ get; set; }

		/// <summary>
		/// Gets / sets whether this item was changed or not
		/// </summary>
		bool Changed
		{ get; set; }

		/// <summary>
		/// Gets / sets whether this item was accepted or not
		/// </summary>
		bool Accepted
		{ get; set; }

		/// <summary>
		/// Gets / sets whether this item was deleted after another one or not
		/// </summary>
		bool DeletedAfter
		{ get; set; }
		
		/// <summary>
		/// Gets / sets whether this item was deleted before another one or not
		/// </summary>
		bool DeletedBefore
		{ get; set; }
		
		/// <summary>
		/// Get whether this item has been modified at all or not
		/// </summary>
		/// <value> True if item was modified else false.</value>
		bool IsModified
		{ get; }
	}
}
