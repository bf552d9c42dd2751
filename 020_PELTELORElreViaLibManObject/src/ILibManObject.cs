namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;
	using PELTELOR.ElreVia.Core.Objects;

	/// <summary>
	/// The library manager object: the libraries and placeholders an application or project uses.
	/// </summary>
	public interface ILibManObject : IObject, IEnumerable<ILibManItem>
	{
		/// <summary>
		/// Number of top-level items.
		/// </summary>
		int Count { get; }

		ILibManItem this[int nIndex] { get; }

		void Add(ILibManItem item);

		void Remove(ILibManItem item);

		/// <summary>
		/// The top-level items, with bRecursive also the items of their dependencies.
		/// </summary>
		ILibManItem[] GetAllLibraries(bool bRecursive);

		/// <summary>
		/// The item with the id, among the top-level items and their dependencies; null if none.
		/// </summary>
		ILibManItem Find(long nId);

		/// <summary>
		/// Raised when the content of an item changes.
		/// </summary>
		event LibManItemEventHandler ItemContentChanged;
	}
}
