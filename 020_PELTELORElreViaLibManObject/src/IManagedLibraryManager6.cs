/*
 * Hands out a checker that works across all repositories at once.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager6 : IManagedLibraryManager5
	{
		IRepositoryConsistencyChecker GetRepositoryConsistencyChecker();
	}
}
