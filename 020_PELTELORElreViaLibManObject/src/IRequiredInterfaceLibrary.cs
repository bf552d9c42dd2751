/*
 * A required library that names its library by a settable display name.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IRequiredInterfaceLibrary : IRequiredLibrary
	{
		string DisplayName { get; set; }
	}
}
