namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// The file of a loaded library.
	/// </summary>
	public interface IFileReference
	{
		string FilePath { get; }
	}
}
