/*
 * Builds a library tree lazily: a node's children come from its item's GetDependencies on first
 * ChildNodes access. A node whose item name repeats an ancestor's keeps that ancestor as
 * RecursionNode and gets no children, so dependency cycles end there.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// A node of the library hierarchy of a <see cref="LibManObject"/>; the children are built on
	/// first use from the item's dependencies.
	/// </summary>
	internal class LibManNode : ILibManNode3
	{
		private List<ILibManNode> _children;

		internal LibManNode(ILibManItem item, LibManNode parent)
		{
			Item = item;
			ParentNode = parent;
			// Walks up to the root; the nearest ancestor with the same name, ignoring case, is
			// kept.
			for (LibManNode ancestor = parent; ancestor != null; ancestor = (LibManNode)ancestor.ParentNode)
			{
				if (string.Equals(ancestor.Item.Name, item.Name, StringComparison.OrdinalIgnoreCase))
				{
					RecursionNode = ancestor;
					break;
				}
			}
		}

		public ILibManItem Item { get; }

		public long Id => Item.Id;

		public ILibManNode ParentNode { get; }

		public ILibManNode RecursionNode { get; }

		/// <summary>
		/// Null when the item is neither kind or nothing is installed.
		/// </summary>
		public IManagedLibrary ManagedLibrary => (Item as IManagedLibManItem)?.ManagedLibrary ?? (Item as IPlaceholderLibManItem)?.EffectiveResolution;

		public IEnumerable<ILibManNode> ChildNodes
		{
			get
			{
				// Built once; later calls return the same list even if dependencies change.
				if (_children == null)
					_children = RecursionNode != null ? new List<ILibManNode>() : Item.GetDependencies().Select(d => (ILibManNode)new LibManNode(d, this)).ToList();
				return _children;
			}
		}
	}
}
