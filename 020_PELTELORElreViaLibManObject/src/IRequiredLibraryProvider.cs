namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// Adds and removes the libraries that objects require (marker of the system instance).
	/// </summary>
	public interface IRequiredLibraryProvider
	{
	}
}
