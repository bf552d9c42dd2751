/*
 * Adds begin, end and query calls that mark a compound operation on one given repository.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager8 : IManagedLibraryManager7
	{
		void BeginCompoundOperation(IManagedLibraryRepository repos);

		void EndCompoundOperation(IManagedLibraryRepository repos);

		bool IsInCompoundOperation(IManagedLibraryRepository repos);
	}
}
