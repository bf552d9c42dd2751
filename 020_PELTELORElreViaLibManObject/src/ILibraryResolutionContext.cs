namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Caches library resolutions for the time of one build.
	/// </summary>
	public interface ILibraryResolutionContext
	{
	}
}
