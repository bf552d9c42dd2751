/*
 * Keeps the managed library repositories in one list whose order is their priority. Code in this
 * assembly moves entries with IndexOf, Insert and Remove, while the interface only lets others
 * read Count, the indexer and the enumeration.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// The library repositories in priority order.
	/// </summary>
	internal class LibraryRepositoryList : IRepositoryList
	{
		private readonly List<IManagedLibraryRepository> _list = new List<IManagedLibraryRepository>();

		public int Count => _list.Count;

		public IManagedLibraryRepository this[int nIndex] => _list[nIndex];

		internal int IndexOf(IManagedLibraryRepository repository) => _list.IndexOf(repository);

		/// <summary>
		/// The index is clamped into 0..Count, so -3 inserts at the front and 99 on a two-item list
		/// appends at index 2, instead of throwing.
		/// </summary>
		internal void Insert(int nIndex, IManagedLibraryRepository repository) => _list.Insert(Math.Max(0, Math.Min(nIndex, _list.Count)), repository);

		internal bool Remove(IManagedLibraryRepository repository) => _list.Remove(repository);

		public IEnumerator<IManagedLibraryRepository> GetEnumerator() => _list.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
