/*
 * Adds an excluded-from-build flag and a comment text to a browser node.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface ILibraryBrowserNode2 : ILibraryBrowserNode
	{
		bool IsExcludedFromBuild { get; }

		string Comment { get; }
	}
}
