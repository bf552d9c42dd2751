namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A library repository in a folder on disk.
	/// </summary>
	public class FileBasedManagedLibraryRepository : AbstractFileBasedManagedLibraryRepository
	{
		public FileBasedManagedLibraryRepository(string stName, string stRootFolder, bool bSystemRepository)
			: base(stName, stRootFolder, bSystemRepository)
		{
		}
	}
}
