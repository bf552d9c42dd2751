/*
 * Adds nothing of its own and only derives from the previous manager interface.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager15 : IManagedLibraryManager14
	{
	}
}
