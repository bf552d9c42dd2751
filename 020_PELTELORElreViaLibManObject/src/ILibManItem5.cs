/*
 * Adds a GetDependencies overload that finds the dependencies within a given resolution context.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface ILibManItem5 : ILibManItem4
	{
		ILibManItem[] GetDependencies(ILibraryResolutionContext ctx);
	}
}
