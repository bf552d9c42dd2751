/*
 * Declares no members of its own, so implementing it only requires ILibManItem2.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface ILibManItem3 : ILibManItem2
	{
	}
}
