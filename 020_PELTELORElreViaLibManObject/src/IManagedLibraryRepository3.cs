namespace PELTELOR.ElreVia.LibManObject
{
	using System.IO;

	public interface IManagedLibraryRepository3 : IManagedLibraryRepository
	{
		/// <summary>
		/// Opens the library profile of the repository for reading, or returns null if it has none.
		/// </summary>
		Stream OpenLibraryProfileStream();

		/// <summary>
		/// Creates (or overwrites) the library profile of the repository.
		/// </summary>
		Stream CreateLibraryProfileStream();
	}
}
