/*
 * Exposes the repository list, including repositories that are disabled.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager4 : IManagedLibraryManager3
	{
		IRepositoryList AllRepositoriesIncludingDisabled { get; }
	}
}
