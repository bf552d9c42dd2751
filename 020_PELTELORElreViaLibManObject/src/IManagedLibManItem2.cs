/*
 * Lets a managed item fetch its library through a resolution context.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibManItem2 : IManagedLibManItem
	{
		IManagedLibrary GetManagedLibrary(ILibraryResolutionContext ctx);
	}
}
