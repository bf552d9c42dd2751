namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;

	/// <summary>
	/// A list of library repositories.
	/// </summary>
	public interface IRepositoryList : IEnumerable<IManagedLibraryRepository>
	{
		int Count { get; }

		IManagedLibraryRepository this[int nIndex] { get; }
	}
}
