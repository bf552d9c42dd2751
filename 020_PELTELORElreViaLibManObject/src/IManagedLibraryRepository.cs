namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A library repository: a folder with installed libraries.
	/// </summary>
	public interface IManagedLibraryRepository
	{
		string Name { get; }

		/// <summary>
		/// The folder of the repository; null for a virtual repository.
		/// </summary>
		string RootFolder { get; }

		/// <summary>
		/// True for a repository of the installation that users do not change.
		/// </summary>
		bool IsSystemRepository { get; }
	}
}
