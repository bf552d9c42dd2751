namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;

	/// <summary>
	/// Information on how the primary project is saved as compiled library.
	/// </summary>
	public interface ICompiledLibraryCreator
	{
		string GetCompiledLibraryFileExtension(int nProjectHandle);

		IEnumerable<ICompiledLibraryFormat> GetCompiledLibraryFormats(int nProjectHandle, out ICompiledLibraryFormat defaultFormat);
	}
}
