/*
 * Declares no members and only extends the chain of manager interfaces.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager14 : IManagedLibraryManager13
	{
	}
}
