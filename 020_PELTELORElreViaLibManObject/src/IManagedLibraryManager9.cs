/*
 * Adds a display-name library lookup that goes through a resolution context.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager9 : IManagedLibraryManager8
	{
		IManagedLibrary FindLibrary(ILibraryResolutionContext ctx, string displayName, out IManagedLibraryRepository repos);
	}
}
