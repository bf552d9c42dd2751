namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;

	public interface ILibManObject9 : ILibManObject6
	{
		/// <summary>
		/// The top-level libraries with their dependencies as a tree of nodes; a library that
		/// appears again among its own ancestors is a recursion node without children.
		/// </summary>
		IEnumerable<ILibManNode> GetLibraryHierarchyCompact();
	}
}
