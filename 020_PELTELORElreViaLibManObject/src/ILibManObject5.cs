/*
 * Extends the library manager object with access to its placeholder redirection.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface ILibManObject5 : ILibManObject
	{
		IPlaceholderRedirection PlaceholderRedirection { get; }
	}
}
