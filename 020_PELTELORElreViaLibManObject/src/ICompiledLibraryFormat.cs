namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A file format of compiled libraries.
	/// </summary>
	public interface ICompiledLibraryFormat
	{
		string FileExtension { get; }

		string LocalizedName { get; }
	}
}
