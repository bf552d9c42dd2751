/*
 * Adds a TryLoad overload that loads within a given library resolution context.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	public interface ILibManItem4 : ILibManItem3
	{
		Exception TryLoad(ILibraryResolutionContext ctx);
	}
}
