/*
 * A required library given by a placeholder name and a default resolution.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	public interface IRequiredPlaceholderLibrary : IRequiredLibrary
	{
		string Placeholder { get; set; }

		string DefaultResolution { get; set; }
	}
}
