namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A profile entry with a range of compiler versions.
	/// </summary>
	public interface ILibraryProfileEntry2 : ILibraryProfileEntry
	{
		ICompilerVersionRange CompilerVersionRange { get; }
	}
}
