/*
 * Adds creation of resolution contexts and access to a documentation provider.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IManagedLibraryManager3 : IManagedLibraryManager2
	{
		ILibraryResolutionContext CreateResolutionContext();

		ILibraryDocumentationProvider DocumentationProvider { get; }
	}
}
