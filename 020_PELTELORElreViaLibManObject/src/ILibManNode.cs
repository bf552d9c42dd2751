namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;

	/// <summary>
	/// A library in the library hierarchy of a library manager.
	/// </summary>
	public interface ILibManNode
	{
		/// <summary>
		/// Id of the item the node stands for.
		/// </summary>
		long Id { get; }

		ILibManNode ParentNode { get; }

		IEnumerable<ILibManNode> ChildNodes { get; }

		/// <summary>
		/// The ancestor node of the same library if the node repeats it, otherwise null.
		/// </summary>
		ILibManNode RecursionNode { get; }

		/// <summary>
		/// The installed library, or null if it is not available.
		/// </summary>
		IManagedLibrary ManagedLibrary { get; }
	}
}
