/*
 * Gives a hierarchy node direct access to the item whose Id it carries.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface ILibManNode3 : ILibManNode
	{
		ILibManItem Item { get; }
	}
}
