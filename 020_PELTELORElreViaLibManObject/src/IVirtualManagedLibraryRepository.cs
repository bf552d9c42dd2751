namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A repository of virtual libraries, held in memory.
	/// </summary>
	public interface IVirtualManagedLibraryRepository : IManagedLibraryRepository
	{
	}
}
