/*
 * An empty step in the manager interface chain, with no new members.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager16 : IManagedLibraryManager15
	{
	}
}
